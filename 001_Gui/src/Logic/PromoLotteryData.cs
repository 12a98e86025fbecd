namespace Logic
{
	/// <summary>
	/// Progress of the promo lottery with the next item to win and the last reward.
	/// </summary>
	public class PromoLotteryData : AbstractData
	{
		[PropertyBinder]
		public float pr;

		public Item item;

		public RewardData reward;

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "next")
			{
				item = null;
				if (fieldValue != null)
				{
					item = new Item(GameEnum.eItems.ITEM_NONE);
					item.parse(fieldValue, false);
				}
				return true;
			}
			if (fieldName == "reward")
			{
				reward = null;
				if (fieldValue != null)
				{
					reward = new RewardData();
					reward.parse(fieldValue, false);
				}
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}
	}
}
