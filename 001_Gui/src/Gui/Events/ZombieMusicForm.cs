/*
 * Builds the zombie music promo form from events/zombiemusicform. After base construction it sets
 * the bound currency text to big MECHPOINT, ADS3, CELLS and STARS icons, concatenated in that
 * order.
 */
using Logic;

namespace Gui.Events
{
	public class ZombieMusicForm : PromoEventForm
	{
		[BindWidget("currency_list_text")]
		private TextWidget _currencyText;

		public ZombieMusicForm()
		{
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			
			ApplyProto("events/zombiemusicform");
		}

		protected override void _OnConstructed(){
			base._OnConstructed();
			
			_currencyText.Text = GameRender.GetCurrencyIcon(GameRender.CurrencyType.MECHPOINT, GameRender.IconSize.BIG) 
				+ GameRender.GetCurrencyIcon(GameRender.CurrencyType.ADS3, GameRender.IconSize.BIG) 
				+ GameRender.GetCurrencyIcon(GameRender.CurrencyType.CELLS, GameRender.IconSize.BIG) 
				+ GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG);
		}
	}
}
