/*
 * Parses promo event rating ranges, each holding its own list of rank rewards. The rewards and
 * reward fields are built by hand in _parseElement, which returns true to mark them handled. Other
 * fields go to the base parser.
 */
using System.Collections;
using System.Collections.Generic;

namespace Logic
{
	/// <summary>
	/// Level range of a promo event rating, with the rewards for the ranks inside it.
	/// </summary>
	public class PromoEventRange : AbstractData
	{
		[PropertyBinder]
		public string name;

		[PropertyBinder]
		public int min;

		[PropertyBinder]
		public int max;

		public List<PromoEventRatingRankRewardData> rangeRewards;

		public bool containsLevel(int level)
		{
			// Both bounds are included: with min 10 and max 20, levels 10 and 20 match and 21 does
			// not.
			return min <= level && level <= max;
		}

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "rewards")
			{
				// Reset first, so a value that isn't enumerable leaves the list null rather than
				// stale.
				rangeRewards = null;
				IEnumerable list = fieldValue as IEnumerable;
				if (list != null)
				{
					rangeRewards = new List<PromoEventRatingRankRewardData>();
					foreach (object item in list)
					{
						PromoEventRatingRankRewardData data = new PromoEventRatingRankRewardData();
						data.parse(item, false);
						rangeRewards.Add(data);
					}
				}
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}
	}

	/// <summary>
	/// Reward for the ranks from rankmin to rankmax, both included.
	/// </summary>
	public class PromoEventRatingRankRewardData : AbstractData
	{
		[PropertyBinder]
		public int rankmin;

		[PropertyBinder]
		public int rankmax;

		public RewardData reward;

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "reward")
			{
				// A null value leaves reward null.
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
