/*
 * A shop slot for genetics items that reports the genetics buy mode and, when the big icon is
 * visible, lays a centered black bold label over it showing the item's "v" hint. CreateTextCounter
 * is public and static, so it can label any widget with a proto's hint.
 */
using Common;
using Logic;

namespace Gui
{
    class GeneticsShopSlotWidget : ShopSlotWidget
    {
        protected override ShopBuyMessageForm.BuyMode getBuyMode()
        {
            return ShopBuyMessageForm.BuyMode.MODE_GENETICS;
        }

        protected override void _setItemImageAndName()
        {
            base._setItemImageAndName();

            if (_itemIconBig.Visible == true)
            {
                CreateTextCounter(_itemIconBig, _proto);
            }
        }

        public static void CreateTextCounter(Widget w, ItemProto proto)
        {
            TextWidget label = w.SpawnChild<TextWidget>();
            label.AutoSize = WidgetAutoSize.Fill;
            label.VertAnchor = WidgetVertAnchor.Center;
            label.AnchorMargin = new Geom2d.RectIndent(0f, 0f, 150f, 100f);
            label.TextColor = UnityEngine.Color.black;
            label.TextHorzAlign = Graphics.HorzAlign.Center;
            label.TextVertAlign = Graphics.VertAlign.Center;
            label.FontId = "tahoma_bold_14_smooth";
            label.Text = proto.Hints.getHint<System.String>("v");
        }
    }
}
