/*
 * Builds the second winter promo form from events/winter2eventform. After base construction it
 * sizes the base text label to its actual text and moves the currency list to start at the label's
 * bottom-left corner. It then fills the list with big ADS2, CELLS and STARS icons.
 */
using Logic;

namespace Gui.Events
{
    public class Winter2EventForm : PromoEventForm
    {
        [BindWidget("currency_list")]
        private AnchorWidget _currencyListWidget;

        [BindWidget("currency_list_text")]
        private TextWidget _currencyText;

        public Winter2EventForm()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            
            ApplyProto("events/winter2eventform");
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
