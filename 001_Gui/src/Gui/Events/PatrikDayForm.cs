/*
 * Promo presents dialog built from its own proto. After the base setup has loaded the presents and
 * the hero currencies, it fills the currency_list_text label with four big currency icons, in the
 * order mechpoint, cells, ADS3 and money.
 */
namespace Gui.Events
{
    using Logic;



    public class PatrikDayForm : PromoEventForm
    {
        [BindWidget("currency_list_text")]
        private TextWidget   _currencyText;

        public PatrikDayForm()
            : base()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("events/PatrikDayForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // The icon strings are joined with no separator, so they show side by side in this
            // order.
            _currencyText.Text = GameRender.GetCurrencyIcon(GameRender.CurrencyType.MECHPOINT, GameRender.IconSize.BIG) +
                                 GameRender.GetCurrencyIcon(GameRender.CurrencyType.CELLS,     GameRender.IconSize.BIG) +
                                 GameRender.GetCurrencyIcon(GameRender.CurrencyType.ADS3,       GameRender.IconSize.BIG) +
                                 GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY,     GameRender.IconSize.BIG) ;
        }

    }
}
