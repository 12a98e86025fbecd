/*
 * Shows a dialog with two paid digging options and a close button, and sends the player's choice
 * to the server as a "shop.graveyard" query. All three buttons share one handler, which records
 * the choice in the static diggingType and passes it to _close. _close checks the hero's stars
 * against the cached price and then either sends the request and destroys the form, or shows a
 * buy-stars message and keeps the form open. Prices are read once from item protos and cached in
 * static fields shared by every instance.
 */
using Gui;
using Gui.Animation;
using Common;
using Logic.ProtocolModels;
using Logic;
using Logic.Group;
using static GameCore;

namespace Gui
{
    public class GraveyardForm : DialogForm
    {
        /// <summary>
        /// Values are cast to int and sent as the request's type, so the numbers make up the wire
        /// value.
        /// </summary>
        public enum DiggingType
        {
            TYPE_UNKNOWN = 0,
            TYPE_GRAVEYARD_GOOD = 1,
            TYPE_GRAVEYARD_BAD = 2
        }

        /// <summary>
        /// This is static, so the last choice can still be read after the form is destroyed. It is
        /// reset to TYPE_UNKNOWN each time a form is constructed.
        /// </summary>
        public static DiggingType diggingType = DiggingType.TYPE_UNKNOWN;

        [BindWidget("button_close")]
        private ButtonWidget _buttonClose = null;

        [BindWidget("button_dig")]
        private ButtonWidget _button_dig = null;

        [BindWidget("button_buy")]
        private ButtonWidget _button_buy = null;

        /// <summary>
        /// Star prices are cached for all instances. A value of 0 means "not loaded yet", so a
        /// missing proto leaves it at 0 and the lookup runs again on the next open.
        /// </summary>
        private static int _goodPrice;
        private static int _badPrice;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("GraveyardForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _buttonClose.pressed += _buttonClose_pressed;
            // Both purchase buttons use the close handler, which tells them apart by comparing the
            // widget reference.
            _button_dig.pressed += _buttonClose_pressed;
            _button_buy.pressed += _buttonClose_pressed;

            // The reset is needed because the close button never sets a type; a choice left over
            // from an earlier form would otherwise make a plain close look like a purchase.
            diggingType = DiggingType.TYPE_UNKNOWN;

            if(_goodPrice == 0)
            {
                ItemProto proto = GameData.getItemProtoByName("graveGood");
                if(proto != null)
                    _goodPrice = proto.stars;
            }

            if(_badPrice == 0)
            {
                ItemProto proto = GameData.getItemProtoByName("graveBad");
                if(proto != null)
                    _badPrice = proto.stars;
            }


            // The dig button shows the bad price and the buy button shows the good price, which
            // matches the types the handler assigns to them.
            _button_dig.Format(_badPrice + "<image=icon_star_big>");
            _button_buy.Format(_goodPrice + "<image=icon_star_big>");

            // An initial query with no model is sent as soon as the form opens.
            NetworkClient.SendQuery("shop.graveyard");
        }

        private void _buttonClose_pressed(ButtonWidget widget)
        {
            if(widget == _button_dig)
            {
                diggingType = DiggingType.TYPE_GRAVEYARD_BAD;
            }
            else if(widget == _button_buy)
            {
                diggingType = DiggingType.TYPE_GRAVEYARD_GOOD;
            }

            // Only the dig and buy buttons produce a known type, so the close button leads to a
            // plain Destroy with no request.
            _close(diggingType != DiggingType.TYPE_UNKNOWN ? true : false);
        }

        private void _close(bool isOk)
        {
            if(isOk)
            {
                int price = 0;

                if(diggingType == DiggingType.TYPE_GRAVEYARD_BAD)
                {
                    price = _badPrice;
                }
                else
                {
                    price = _goodPrice;
                }

                // Example: with _badPrice 10 and hero stars 7, the message is shown and the method
                // returns without Destroy, so the player can still pick again.
                if(GameData.hero.stars < price)
                {
                    MessageForm.BuyStars(Strings.GetErrorTag(eErrors.SHOP_NOT_ENOUGHT_STARS));
                    return;
                }

                ShopGraveyardRequestProtocolModel model = new ShopGraveyardRequestProtocolModel();
                // The enum value becomes the wire type: 2 for dig (bad) and 1 for buy (good).
                model.type = (int)diggingType;
                NetworkClient.SendQuery("shop.graveyard", model);
                Destroy();
            }
            else
            {
                Destroy();
            }
        }
    }
}
