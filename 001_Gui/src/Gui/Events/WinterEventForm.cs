/*
 * Builds the winter promo form from events/wintereventform. Once the base has constructed it, the
 * base text label is fitted to its text before the currency list is placed at the label's left
 * edge, just below it. The list then gets big ADS2, CELLS and STARS icons in that order.
 */
using Logic;

namespace Gui.Events
{
    public class WinterEventForm : PromoEventForm
    {
        [BindWidget("currency_list")]
        private AnchorWidget _currencyListWidget;

        [BindWidget("currency_list_text")]
        private TextWidget _currencyText;

        public WinterEventForm()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("events/wintereventform");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _lblText.Size = _lblText.GetActualSize();
            _currencyListWidget.Position = new Geom2d.Vector(_lblText.X, _lblText.Y + _lblText.Height);
            _currencyText.Text = GameRender.GetCurrencyIcon(GameRender.CurrencyType.ADS2, GameRender.IconSize.BIG) 
                + GameRender.GetCurrencyIcon(GameRender.CurrencyType.CELLS, GameRender.IconSize.BIG) 
                + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG);
        }
    }
}
