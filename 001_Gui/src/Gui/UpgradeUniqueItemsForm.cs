/*
 * Dialog that offers to upgrade an owned item. Show spawns the form and gives it the item.
 * _setItem then fills the icon, a title with the next level, the price on the button and the
 * hero's current currency. It also subscribes to CHANGED events of the next-upgrade hint item;
 * _OnNewItemChange builds the upgrade description from that item and grows the layout to fit. The
 * upgrade button sends a promo or a regular shop buy query when the prototype id is positive and
 * the money check passes. The form destroys itself after every press.
 */
using System;

using Common;
using Logic;
using static GameCore;

namespace Gui
{
    public class UpgradeUniqueItemsForm : DialogForm
    {
        [BindWidget("item_icon")]
        private ImageWidget _itemIcon;
        [BindWidget("label_text")]
        private TextWidget _upgradeText;
        [BindWidget("label_title")]
        private TextWidget _upgradeTitle;
        [BindWidget("message_anchor")]
        private AnchorWidget _messageAnchor;
        [BindWidget("form_anchor")]
        private AnchorWidget _formAnchor;
        [BindWidget("button_upgrade")]
        private ButtonWidget _btnUpgrade;
        [BindWidget("label_price")]
        private TextWidget _labelPrice;

        private Item _item;
        private ItemProto _proto;

        public UpgradeUniqueItemsForm()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("events/UpgradeUniqueItemsForm");
        }

        public static void Show(Item item)
        {
            // When Spawn returns null, no item is set.
            UpgradeUniqueItemsForm form = Spawn<UpgradeUniqueItemsForm>();
            if (form != null)
            {
                form._setItem(item);
            }
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _btnUpgrade.pressed += _OnUpgradeButtonPressed;
        }

        private void _OnUpgradeButtonPressed(ButtonWidget w)
        {
            if (_proto != null)
            {
                // Nothing is sent without a positive prototype id or when the money check fails;
                // the form still closes.
                if (_proto.id > 0 && ShopBuyMessageForm.checkForMoney(_proto, null, true))
                {
                    ClientMsg msg = null;
                    // Promo prototypes go to "promo.buy" with itemId, and all others to "shop.buy"
                    // with itemPrototypeId. Both results are handled by the same processing.
                    if (_proto.promo)
                    {
                        Logic.ProtocolModels.PromoEventBuyItemRequestProtocolModel protocolModel =
                            new Logic.ProtocolModels.PromoEventBuyItemRequestProtocolModel();

                        protocolModel.itemId = _proto.id;

                        msg = NetworkClient.SendQuery("promo.buy", protocolModel, true);
                    }
                    else
                    {
                        Logic.ProtocolModels.ShopBuyRequestProtocolModel protocolModel =
                            new Logic.ProtocolModels.ShopBuyRequestProtocolModel();

                        protocolModel.itemPrototypeId = _proto.id;

                        msg = NetworkClient.SendQuery("shop.buy", protocolModel, true);
                    }

                    ShopBuyMessageForm._processUseBuyResult(msg, _proto.id);
                }
            }
            this.Destroy();
        }

        private void _setItem(Item item)
        {
            // A null item, or an item without a prototype, leaves the form unfilled and _proto
            // null, so the button only closes the form.
            if (item == null)
            {
                return;
            }
            _item = item;

            ItemProto proto = item.proto;
            if (proto != null)
            {
                _proto = proto;
                _setIcon(proto);

                string name = FormattedText.getBold(TextManager.Singleton.ParseAndFormat(proto.name));
                // The title shows the level the upgrade leads to; for example, an item at upgraded
                // level 2 is titled with 3.
                _upgradeTitle.Text = TextManager.Singleton.ParseAndFormat("SHOP_UPGRADE_TITLE", name, item.getUpgradedLevel() + 1);
                Item nextUpgradeItem = HintHelper.getItemUpgradeHint(item, true);
                if (nextUpgradeItem != null)
                {
                    // The description is filled only when this item raises CHANGED; until then the
                    // text label keeps its prototype content.
                    nextUpgradeItem.addEventListener(GameEvent.CHANGED, _OnNewItemChange);
                }
                _btnUpgrade.Text = Logic.GameRender.BuildItemPrice(_proto, this.GetHeroData(), Logic.GameRender.IconSize.BIG, 0xFF0000);
                string heroCurrency = Logic.GameRender.BuildHeroCurrency(_proto, Logic.GameData.hero, Logic.GameRender.IconSize.MEDIUM, true, true);
                _labelPrice.Text = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY", heroCurrency);
            }
        }

        private bool _OnNewItemChange(Event evt)
        {
            Item item = evt.owner as Item;
            if (item != null)
            {
                String str = String.Empty;
                Pet pet = item as Pet;
                // For pets, a line is added for each pet upgrade from strength through stamina
                // whose level is above zero, and the lines are joined with line breaks. Other
                // items use upgrade index 1 only.
                if (pet != null)
                {
                    for (GameEnum.eUpgrades petUpdate = GameEnum.eUpgrades.UPGRADE_PET_STRENGTH; petUpdate <= GameEnum.eUpgrades.UPGRADE_PET_STAMINA; ++petUpdate)
                    {
                        if (pet.getUpgradeLevel(petUpdate) > 0)
                        {
                            if (!String.IsNullOrEmpty(str))
                            {
                                str += "<br>";
                            }
                            str += pet.getUpdateText((int)petUpdate, _proto, _item, HintHelper.LIGHTGREEN_COLOR, true);
                        }
                    }
                }
                else
                {
                    str = item.getUpdateText(1, _proto, _item, HintHelper.LIGHTGREEN_COLOR, true);
                }

                if (_upgradeText != null)
                {
                    _upgradeText.Text = TextManager.Singleton.ParseAndFormat("SHOP_UPGRADE_TEXT", str);
                    Geom2d.Size upgradeTextSize = _upgradeText.GetActualSize();
                    // The anchors only grow, never shrink. For example, text 140 high in a
                    // 120-high message anchor adds 20 to both the message anchor and the form
                    // anchor.
                    float deltaHeight = upgradeTextSize.Height - _messageAnchor.Height;
                    if (deltaHeight > 0.0f)
                    {
                        _messageAnchor.Height += deltaHeight;
                        _formAnchor.Height += deltaHeight;
                    }
                }
            }
            return true;
        }

        private void _setIcon(ItemProto proto)
        {
            Graphics.Image image = Gui.ResourceManager.Singleton.GetImage(GameRender.GetItemIconTagBig(proto.resId));
            _itemIcon.Image = image;
            // The image must be found, because its frame size is read directly; on non-HD screens
            // the icon is doubled.
            Geom2d.Size size = image.FrameSize * (GuiScreenInfo.IsHd() ? 1 : 2);            
            _itemIcon.Size = size;
        }
    }
}
