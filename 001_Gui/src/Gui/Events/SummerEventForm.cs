/*
 * Builds the summer promo form from events/summereventform. After base construction it sizes the
 * base text label to its rendered text and puts the currency list directly below the label. The
 * list shows big MECHPOINT, ADS3, CELLS and STARS icons in that order.
 */
using Logic;

namespace Gui.Events
{
    public class SummerEventForm : PromoEventForm
    {
        [BindWidget("currency_list")]
        private AnchorWidget _currencyListWidget;

        [BindWidget("currency_list_text")]
        private TextWidget _currencyText;

        public SummerEventForm()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            
            ApplyProto("events/summereventform");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            
            // Resizing first makes Height the real text height, which the next line needs to place
            // the list under the label.
            _lblText.Size = _lblText.GetActualSize();
            _currencyListWidget.Position = new Geom2d.Vector(_lblText.X, _lblText.Y + _lblText.Height);
            _currencyText.Text = GameRender.GetCurrencyIcon(GameRender.CurrencyType.MECHPOINT, GameRender.IconSize.BIG) 
                + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ADS3, GameRender.IconSize.BIG) 
                + GameRender.GetCurrencyIcon(GameRender.CurrencyType.CELLS, GameRender.IconSize.BIG) 
                + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG);
        }
    }
}
