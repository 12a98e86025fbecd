/*
 * Applies server updates to the hero's state. Each short sub-command code is registered with one
 * handler, which reads its typed model from the response, writes the values into GameData and then
 * calls notify so listeners refresh. The fight list, buy and refresh codes share one handler, and
 * the three item grants share _updateItem. Exchange and equipment updates also report pending
 * virtual purchases held in Statistics.VirtualGoods and then clear them, so each purchase is
 * logged once.
 */
using System.Collections.Generic;
using Logic.ProtocolModels;
using Common;
using Network;
using Statistics;

namespace Logic
{
    /// <summary>
    /// Update hero data (energy, money, attributes, etc.)
    /// </summary>
    public class UpdateHandler : AbstractHandler
    {
        /// <summary>
        /// Sub-command codes handed to _registerHandler in the constructor, each paired with one
        /// handler method.
        /// </summary>
        public const string TRY_LEVELUP = "lup";
        public const string UPDATE_MONEY = "money";
        public const string UPDATE_ENERGY = "energy";
        public const string UPDATE_TICKETS = "tickets";
        public const string UPDATE_TOXIC = "toxic";
        public const string UPDATE_FREE_ENERGETIC = "fe";
        public const string UPDATE_BONUS_FIGHT = "bf";
        public const string UPDATE_FREE_ACCOUNT = "fa";
        public const string HERO_UPDATE_REGENERATE_QUESTS = "genq";
        public const string UPDATE_EXCHANGE = "exchange";
        public const string UPDATE_INSURANCE = "insurance";
        public const string UPDATE_FIGHTS_LIST = "flist";
        public const string UPDATE_BUY_FIGHT = "fbuy";
        public const string UPDATE_REFRESH_FIGHT = "frf";
        public const string UPDATE_EQUIP = "equip";
        public const string UPDATE_TUTORIAL_FINISH = "tf";

        public UpdateHandler(NetworkClient client) : base(client)
        {
            _registerHandler(TRY_LEVELUP, _handleLevelUp);
            _registerHandler(UPDATE_ENERGY, _handleUpdateEnergy);
            _registerHandler(UPDATE_MONEY, _handleUpdateMoney);
            _registerHandler(UPDATE_TICKETS, _handleUpdateTickets);
            _registerHandler(UPDATE_TOXIC, _handleUpdateToxic);
            _registerHandler(UPDATE_FREE_ENERGETIC, _handleUpdateFreeEnergeticItem);
            _registerHandler(UPDATE_BONUS_FIGHT, _handleUpdateBonusFightItem);
            _registerHandler(UPDATE_FREE_ACCOUNT, _handleUpdateFreeAccount);
            _registerHandler(HERO_UPDATE_REGENERATE_QUESTS, _handleUpdateGenQuests);
            _registerHandler(UPDATE_EXCHANGE, _handleExchange);
            // List, buy and refresh all answer with the same fight model, so one handler passes
            // each of them to GameData.updateFights.
            _registerHandler(UPDATE_FIGHTS_LIST, _handleFights);
            _registerHandler(UPDATE_BUY_FIGHT, _handleFights);
            _registerHandler(UPDATE_REFRESH_FIGHT, _handleFights);
            _registerHandler(UPDATE_EQUIP, _handleEquipment);
            _registerHandler(UPDATE_TUTORIAL_FINISH, _handleTutorialFinish);
        }
        private void _handleEquipment(NetworkEventResponse evt)
        {
            // Logs one purchase per pending equipment entry, then empties the list so a later
            // equip update cannot log the same items again; a null or empty list logs nothing.
            if (Statistics.VirtualGoods.EquipToBuy != null && Statistics.VirtualGoods.EquipToBuy.Count > 0)
            {
                foreach (EquipData item in Statistics.VirtualGoods.EquipToBuy)
                {
                    GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(VirtualGoods.Equipment, item.typeName, item.typeNum, item.color, item.id));
                }
                Statistics.VirtualGoods.EquipToBuy.Clear();
            }
        }
        private void _handleExchange(NetworkEventResponse evt)
        {
            // The pending star count is logged once and reset to 0; a count of 0 or less means no
            // exchange purchase is waiting.
            if (Statistics.VirtualGoods.StarsToBuy > 0)
            {
                GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(VirtualGoods.Stars, Statistics.VirtualGoods.StarsToBuy));
                Statistics.VirtualGoods.StarsToBuy = 0;
            }
        }
        private void _handleUpdateGenQuests(NetworkEventResponse evt)
        {
            UpdateHeroResetQuestsResponseProtocolModel protocol = evt.GetModel<UpdateHeroResetQuestsResponseProtocolModel>();
            // A missing result counts as false, so quests are only requested again when the server
            // confirms the reset.
            if (protocol != null && protocol.result.GetValueOrDefault())
            {
                Gui.Map.MapForm.RequestQuestsFromServer(true, true, true);
            }
        }
        private void _handleLevelUp(NetworkEventResponse evt)
        {
            UpdateHeroLevelUpResponseProtocolModel protocol = evt.GetModel<UpdateHeroLevelUpResponseProtocolModel>();
            // The event name appends the hero's current level, so a hero at level 12 logs
            // levelUp12.
            GameData.storedHeroData.notify();

            GlobalLogEvent.fireEvent("levelUp" + GameData.hero.lvl);
        }
        private void _handleFights(NetworkEventResponse evt)
        {
            UpdateHeroFightResponseProtocolModel protocol = evt.GetModel<UpdateHeroFightResponseProtocolModel>();
            GameData.updateFights(protocol);
        }
        private void _handleUpdateEnergy(NetworkEventResponse evt)
        {
            UpdateHeroEnergyResponseProtocolModel protocol = evt.GetModel<UpdateHeroEnergyResponseProtocolModel>();
            // The notification data sees the model before the null check; energy is only
            // overwritten when a model arrived, but hero listeners are notified either way.
            GameData.notificationData.parse(protocol, true);

            if (protocol != null)
            {
                GameData.hero.energy = protocol.energy;
            }
            GameData.hero.notify();
        }
        private void _handleUpdateMoney(NetworkEventResponse evt)
        {
            UpdateHeroMoneyResponseProtocolModel protocol = evt.GetModel<UpdateHeroMoneyResponseProtocolModel>();
            // Same order as the energy handler: notifications are parsed first, money is set only
            // when a model is present, and notify always runs.
            GameData.notificationData.parse(protocol, true);

            if (protocol != null)
            {
                GameData.hero.money = protocol.money;
            }
            GameData.hero.notify();
        }

        private void _handleUpdateToxic(NetworkEventResponse evt)
        {
            UpdateHeroToxicResponseProtocolModel protocol = evt.GetModel<UpdateHeroToxicResponseProtocolModel>();
            // Unlike energy and money, the whole model is handed to the hero's own parse.
            GameData.hero.parse(protocol, true);
        }

        private void _handleUpdateTickets(NetworkEventResponse evt)
        {
            UpdateHeroTicketsResponseProtocolModel protocol = evt.GetModel<UpdateHeroTicketsResponseProtocolModel>();
            // Acts only when the server reports a ticket and the client still shows a free one;
            // clearing hasFreeTicket first makes a repeated event a no-op.
            if (protocol != null && protocol.ticket.GetValueOrDefault() && GameData.hasFreeTicket)
            {
                GameData.hasFreeTicket = false;
                Gui.StudioForm.setNewTicket(false);
                GameData.notificationData.clearNotification("ticket");

                // The inventory is rebuilt before the INVENTORY notify so listeners read the new
                // contents.
                HeroInventory.updateSelfInventory();

                GameData.hero.notify(VarsData.DataNotifyType.INVENTORY);
            }
        }

        /// <summary>
        /// The free energetic, bonus fight and free account handlers differ only in model type;
        /// each hands its item to _updateItem.
        /// </summary>
        private void _handleUpdateFreeEnergeticItem(NetworkEventResponse evt)
        {
            UpdateHeroFeResponseProtocolModel protocol = evt.GetModel<UpdateHeroFeResponseProtocolModel>();
            if (protocol != null)
            {
                _updateItem(protocol.item);
            }
        }

        private void _handleUpdateBonusFightItem(NetworkEventResponse evt)
        {
            UpdateHeroBonusFightResponseProtocolModel protocol = evt.GetModel<UpdateHeroBonusFightResponseProtocolModel>();
            if (protocol != null)
            {
                _updateItem(protocol.item);
            }
        }

        private void _handleUpdateFreeAccount(NetworkEventResponse evt)
        {
            UpdateHeroFreeAccountResponseProtocolModel protocol = evt.GetModel<UpdateHeroFreeAccountResponseProtocolModel>();
            if (protocol != null)
            {
                _updateItem(protocol.item);
            }
        }

        /// <summary>
        /// Update hero inventory list and raise event to notify listeners
        /// </summary>
        /// <param name="itemProtocol"></param>
        private void _updateItem(ItemProtocolModel itemProtocol)
        {
            // The item is parsed under the current hero's id; when either the model or the parsed
            // item is null, inventory and listeners are left untouched.
            if (itemProtocol != null)
            {
                Item item = GameData.parseItem(GameData.hero.id, itemProtocol, true);
                if (item != null)
                {
                    // Rebuilds the inventory and notifies INVENTORY listeners before highlighting,
                    // so the new item is already in the list where it is highlighted.
                    HeroInventory.updateSelfInventory();

                    GameData.hero.notify(VarsData.DataNotifyType.INVENTORY);

                    HeroInventory.highlightItemAll(item);
                }
            }
        }

        private void _handleTutorialFinish(NetworkEventResponse evt)
        {
            // The prize model is turned into RewardData and shown in the tutorial completion form;
            // a missing model shows nothing.
            PrizeProtocolModel model = evt.GetModel<PrizeProtocolModel>();
            if (model != null)
            {
                RewardData data = new RewardData();
                data.parse(model);

                Gui.TutorialCompleteForm.Show(data);
            }
        }
    }

}
