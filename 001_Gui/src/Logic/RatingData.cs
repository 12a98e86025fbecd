/*
 * Rating records parsed from server fields for single players, groups and events, plus a player's
 * progress in a promo event rating. RatingEventProgressData keeps a list of reward ranges; its
 * range name field selects one of them and its rank picks the reward inside that range.
 */
using System.Collections.Generic;
using Logic.ProtocolModels;

namespace Logic
{
    /// <summary>
    /// Adds rwdcls to the fields of a single player rating.
    /// </summary>
    public class RatingEventData : RatingSingleData
    {
        [PropertyBinder]
        public int rwdcls = 0;
    };

    public class RatingGroupData : AbstractData
    {
        [PropertyBinder]
        public int id = 0;
        [PropertyBinder]
        public int rate = 0;
        [PropertyBinder]
        public int fame = 0;
        [PropertyBinder]
        public string n; // name
        [PropertyBinder]
        public int sz; // size
        [PropertyBinder]
        public int c; // class

        [PropertyBinder]
        public int st;
        [PropertyBinder]
        public int sttm;
    };

    public class RatingSingleData : AbstractData
    {
        [PropertyBinder]
        public int id = 0;
        [PropertyBinder]
        public int rate = 0;
        [PropertyBinder]
        public int fame = 0;
        [PropertyBinder]
        public string n; // name
        [PropertyBinder]
        public int l; // level
        [PropertyBinder]
        public int c; // class
        [PropertyBinder]
        public int sex;
        [PropertyBinder]
        public int grId;
        [PropertyBinder]
        public string gn; // group name

        [PropertyBinder]
        public short[] equip;

        [PropertyBinder]
        public byte[] colors;
    };

    public class RatingEventProgressData : AbstractData
    {
        [PropertyBinder]
        public int score = 0;
        [PropertyBinder]
        public string range = null;
        [PropertyBinder]
        public int prg = 0;
        [PropertyBinder]
        public int prgmax = 0;
        [PropertyBinder]
        public int rank = 0;
        [PropertyBinder]
        public int eid = 0;

        /// <summary>
        /// Rebuilt as a whole by parseRankRewards.
        /// </summary>
        public List<PromoEventRange> ranges = new List<PromoEventRange>();

        public RewardData nextPersonalReward;
        public RatingEventProgressData() : base() { }

        public bool isRankRewardsEmpty()
        {
            return ranges.Count == 0;
        }

        public PromoEventData PromoEvent
        {
            get { return GameData.findActivePromoEvent(eid); }
        }

        /// <summary>
        /// "nxtrwrd" creates a new RewardData each time, replacing the previous one.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue) {
            if ("nxtrwrd" == fieldName && null != fieldValue) {
                nextPersonalReward = new RewardData();
                nextPersonalReward.parse(fieldValue);

                return true;
            }
            // else
            return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// A null list leaves the ranges untouched and sends no notification; otherwise the list is
        /// cleared, rebuilt in the given order and notify is called once.
        /// </summary>
        public void parseRankRewards(List<PromoEventRatingRangeRankRewardsProtocolModel> rewards)
        {
            if(rewards != null)
            {
                ranges.Clear();
                foreach(PromoEventRatingRangeRankRewardsProtocolModel proto in rewards)
                {
                    PromoEventRange data = new PromoEventRange();
                    data.parse(proto);
                    ranges.Add(data);
                }

                notify();
            }
        }

        /// <summary>
        /// Returns the first range whose name matches exactly, or null.
        /// </summary>
        public PromoEventRange getRange(string rangeName)
        {
            foreach (PromoEventRange range in ranges)
                if (range.name == rangeName)
                    return range;

            return null;
        }

        public PromoEventRange getActiveRange()
        {
            return getRange(range);
        }

        /// <summary>
        /// The active range is the one named by the range field; within it the first reward whose
        /// inclusive rank bounds hold the rank wins, e.g. rank 5 with bounds 1 to 3 and 4 to 10
        /// takes the second. Null when no range or bound matches.
        /// </summary>
        public RewardData getRangeReward()
        {
            var range = getActiveRange();

            if(null != range)
            {
                foreach(var rankReward in range.rangeRewards)
                {
                    if(rankReward.rankmin <= rank && rank <= rankReward.rankmax)
                    {
                        return rankReward.reward;
                    }
                }
            }

            return null;
        }
    };
}
