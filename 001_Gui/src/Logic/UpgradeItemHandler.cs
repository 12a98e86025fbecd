/*
 * Handles lab responses for item upgrade, upgrade info and repair. Each handler reads its model
 * and passes it to LabForm, but only while LabForm.Get() returns a form. Upgrade and repair also
 * log a virtual purchase for the item. handleFail turns known upgrade errors into form states or a
 * buy-stars prompt, shows any other error, and then still returns the base class result.
 */
using System.Collections.Generic;
using Network;
using Logic.ProtocolModels;

namespace Logic
{
    /// <summary>
    /// Handles:
    /// - upgrade item
    /// - see upgrade mask
    /// - repair item
    /// </summary>
    public class UpgradeItemHandler : AbstractHandler
    {
        /// <summary>
        /// Codes handed to _registerHandler in the constructor, one handler each.
        /// </summary>
        public const string SUB_UPGRADE_ITEM = "item";
        public const string SUB_GET_UPGRADE = "inf";
        public const string SUB_REPAIR_ITEM = "rep";
        public const string SUB_UPGRADE_DRACULA = "drup";

        public UpgradeItemHandler(NetworkClient client)
            : base(client)
        {
            _registerHandler(SUB_UPGRADE_ITEM, _handleUpgradeItem);
            _registerHandler(SUB_GET_UPGRADE, _handleGetUpgrade);
            _registerHandler(SUB_REPAIR_ITEM, _handleRepairItem);
            _registerHandler(SUB_UPGRADE_DRACULA, _handleDracula);
        }

        private void _handleDracula(NetworkEventResponse evt)
        {
        }

        private void _handleUpgradeItem(NetworkEventResponse evt)
        {
            ItemUpgradeResponseProtocolModel protocol = evt.GetModel<ItemUpgradeResponseProtocolModel>();
            if (protocol != null)
            {
                int itemId = protocol.itemId;
                // An itemId of 0, or an item not found in GameData, stops here; otherwise the
                // purchase is logged even when the lab form is closed.
                if (itemId != 0)
                {
                    Item item = GameData.findItem(itemId);
                    if (item != null)
                    {
                        if (Gui.LabForm.Get() != null)
                        {
                            Gui.LabForm.Get().showUpgradeEffect(protocol);
                        }
                        Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.VirtualGoods.UpgradeItem, Statistics.VirtualGoods.getShopItemName(item)));
                    }
                }
            }
        }


        private void _handleRepairItem(NetworkEventResponse evt)
        {
            ItemRepairResponseProtocolModel protocol = evt.GetModel<ItemRepairResponseProtocolModel>();
            if (protocol != null && protocol.itemId != 0)
            {
                // The form is updated before the item lookup, so it still updates its view when
                // GameData has no such item; only the log needs the item.
                if (Gui.LabForm.Get() != null)
                {
                    Gui.LabForm.Get().repairItem(protocol);
                }
                Item item = GameData.findItem(protocol.itemId);
                if(item != null)
                {
                    Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.VirtualGoods.UpgradeItem, Statistics.VirtualGoods.getShopItemName(item)));
                }
            }
        }

        private void _handleGetUpgrade(NetworkEventResponse evt)
        {
            ItemGetUpgradeInfoResponseProtocolModel protocol = evt.GetModel<ItemGetUpgradeInfoResponseProtocolModel>();
            // Nothing is read when the lab form is closed.
            if (protocol != null && Gui.LabForm.Get() != null)
            {
                Gui.LabForm form = Gui.LabForm.Get();
                // A broken item with a repair cost only gets its repair price; the upgrade branch
                // runs when the item list is present and the form's parseUpgradeItem returns true.
                if (protocol.broken.GetValueOrDefault() && protocol.repairCost != null)
                {
                    form.initRepairItemPrice(protocol.repairCost.money, protocol.repairCost.stars);
                }
                else if (protocol.items != null &&
                    form.parseUpgradeItem(protocol.items) == true)
                {
                    form.setUpgradeCost(protocol.upgradeCost);   // from server
                    // A missing mask becomes 0.
                    form.initUpgradeMask(protocol.upgradeMask.GetValueOrDefault());
                    form.showUpgradeProgress();
                }
            }
        }

        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            // Each known upgrade error updates the lab form or prompts a star purchase; everything
            // else goes to showError, and in all cases the base handler still runs.
            eErrors errorCode = getErrorCode(evt);
            switch (errorCode)
            {
                case eErrors.UPGRADE_ITEM_IS_FULLY_UPGRADED:
                    if (Gui.LabForm.Get() != null)
                    {
                        Gui.LabForm.Get().setFullUpgrade();
                    }
                    break;
                case eErrors.UPGRADE_ITEM_CAN_NOT_BE_UPGRADED:
                    if (Gui.LabForm.Get() != null)
                    {
                        Gui.LabForm.Get().setCantUpgrade();
                    }
                    break;
                case eErrors.UPGRADE_ITEM_NOT_ENOUGH_STARS:
                    // The error code's tag text is passed as the message for the buy-stars prompt.
                    Gui.MessageForm.BuyStars(Common.Strings.GetErrorTag(errorCode));
                    break;
                default:
                    showError(errorCode);
                    break;
            }
            return base.handleFail(cmd, subCmd, evt);
        }
    }

}
