namespace Logic
{
	/// <summary>
	/// Item of the promo event shop or lottery: the shop item with its price, and the lottery
	/// progress range it is won in.
	/// </summary>
	public class PromoShopData : ShopData
	{
		[PropertyBinder]
		public float min;

		[PropertyBinder]
		public float max;

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			// the lottery entry holds the shop item under "item"
			if (fieldName == "item")
			{
				if (fieldValue != null)
					parse(fieldValue, false);
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}
	}
}
