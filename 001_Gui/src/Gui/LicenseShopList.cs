using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	/// <summary>
	/// List of the license offers; an offer no longer on sale is shaded with the time it comes
	/// back.
	/// </summary>
	[TypeName("license_shop_list")]
	public class LicenseShopList : ShopList
	{
		public override void ParseItems(AbstractData protocol, bool promo)
		{
			var fights = protocol as UpdateHeroFightResponseProtocolModel;
			if (fights != null)
				ParseItems(_addItems(fights.fightPrices, promo), SortTypes.SortOnPrice);
		}

		protected override void _fillStackWithSlots(StackWidget stackWidget)
		{
			for (int i = 0; i < _shopItems.Count; ++i)
				addSlotWidget<LicenseSlotWidget>(stackWidget, _shopItems[i]);
		}
	}
}
