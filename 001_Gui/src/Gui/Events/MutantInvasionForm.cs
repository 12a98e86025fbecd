/*
 * Builds a promo event form from the events/mutantinvasionform layout. After base construction it
 * fills the bound currency text with four big icons, joined in this order: MECHPOINT, ADS3, CELLS,
 * STARS.
 */
using Logic;

namespace Gui.Events
{
	public class MutantInvasionForm : PromoEventForm
	{
		[BindWidget("currency_list_text")]
		private TextWidget _currencyText;

		public MutantInvasionForm()
		{
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("events/mutantinvasionform");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			
			_currencyText.Text = GameRender.GetCurrencyIcon(GameRender.CurrencyType.MECHPOINT, GameRender.IconSize.BIG) 
				+ GameRender.GetCurrencyIcon(GameRender.CurrencyType.ADS3, GameRender.IconSize.BIG) 
				+ GameRender.GetCurrencyIcon(GameRender.CurrencyType.CELLS, GameRender.IconSize.BIG) 
				+ GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG);
		}
	}
}
