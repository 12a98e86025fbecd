namespace Logic
{
	/// <summary>
	/// Reward of a promo event rating: the place in the range, the trophy or title won and the
	/// prize.
	/// </summary>
	public class PromoEventReward : AbstractData
	{
		[PropertyBinder]
		public int eid;

		[PropertyBinder]
		public string range;

		[PropertyBinder]
		public int rt;

		[PropertyBinder]
		public int ctm;

		[PropertyBinder]
		public int etl;

		public RewardData reward;

		public Trophy trophy;

		public PromoEventData promoEvent()
		{
			PromoEventData evt = GameData.findActivePromoEvent(eid);
			return evt != null ? evt : GameData.findRatingPromoEvent(eid);
		}

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "rwd")
			{
				reward = null;
				if (fieldValue != null)
				{
					reward = new RewardData();
					reward.parse(fieldValue, false);
				}
				return true;
			}
			if (fieldName == "tid")
			{
				int id = System.Convert.ToInt32(fieldValue);
				trophy = null;
				if (id > 0)
				{
					trophy = new Trophy();
					trophy.id = id;
					trophy.eid = eid;
					trophy.range = range;
					trophy.rt = rt;
					trophy.ctm = ctm;
				}
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}

		protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown)
		{
			bool res = base._parseData(obj, ignoreTargetInlines, warningUnknown);
			// the trophy may be read before the fields it shares with the reward
			if (trophy != null)
			{
				trophy.eid = eid;
				trophy.range = range;
				trophy.rt = rt;
				trophy.ctm = ctm;
			}
			return res;
		}
	}
}
