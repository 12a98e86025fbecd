/*
 * Holds a player's progress on one achievement, filled from parsed data under short keys, with a
 * nested reward and optional hints. Completion and reward eligibility both come from comparing
 * level, rewardLevel and MAX_LEVEL.
 */
using System.Collections.Generic;

namespace Logic
{
    public class Achievement : AbstractData
    {
        public const int          MAX_LEVEL = 3;
        [PropertyBinder("id")]        public int                id;
        [PropertyBinder("lvl")]       public int                level;
        [PropertyBinder("pr")]        public int                progress;
        [PropertyBinder("max")]       public int                progressMax;
        [PropertyBinder("rwdlvl")]    public int                rewardLevel;
                public RewardData       reward;
                public HintData         hints;

        public Achievement()
        {
        }

        public override int getId() { return id; }

        /// <summary>
        /// "rwd" reuses an existing reward object, so a reparse updates it in place. "hint" builds
        /// a new HintData only when GetHints returns data. A null value for either key falls
        /// through to the base handler.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "rwd" && fieldValue != null)
            {
                if (reward == null)
                    reward = new RewardData();
                reward.parse(fieldValue, true);
                return true;
            }
            else if (fieldName == "hint" && fieldValue != null)
            {
                Dictionary<string, object> data = GetHints(fieldValue);
                if (data != null)
                {
                    hints = new HintData();
                    hints.setData(HintHelper.parseHints(data));
                }
                return true;
            }
            else
                return base._parseElement(fieldName, fieldValue);
        }

        public override string ToString() 
        {
            return string.Format("id = {0}, level = {1}, progress = {2}, progressMax = {3}, rewardLevel = {4}", id, level, progress, progressMax, rewardLevel);
        }

        /// <summary>
        /// Complete only once the top level (3) has been reached and its reward taken. For example,
        /// level 3 with rewardLevel 2 is not complete, while canClaimReward returns true.
        /// </summary>
        public bool isComplete() 
        {
            return (level == MAX_LEVEL && rewardLevel == level);
        }

        public bool canClaimReward()
        {
            return rewardLevel < level;
        }
    }
}
