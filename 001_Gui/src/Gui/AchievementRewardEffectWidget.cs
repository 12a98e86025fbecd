/*
 * Dialog effect widget built from the achievements reward-effect prototype and played as an
 * animation group.
 */
using UnityEngine;

namespace Gui
{
    [TypeName("achievement_reward_effect")]
    public class AchievementRewardEffectWidget : AnimationGroupWidget
    {
        public AchievementRewardEffectWidget()
        {

        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("AchievementsForm/RewardEffect");
        }
    }
}
