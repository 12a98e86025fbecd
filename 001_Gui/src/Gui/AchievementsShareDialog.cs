/*
 * Dialog shown after an achievement claim, with the achievement's name in a message and its reward
 * text. Share publishes to all social networks and shows the reward effects when publishing
 * completes. Close shows them from _OnDestroy instead. `needShowRewardOnDestroy` ensures the
 * effects are shown at most once per dialog. setAchiement must be called before Share or Close,
 * because both read `mAchievement`.
 */
using Logic;

namespace Gui
{
    public class AchievementsShareDialog : DialogForm
    {
        [BindWidget("message")] TextWidget _txtMessage;

        [BindWidget("reward")] TextWidget _txtReward;

        [BindWidget("share")] ButtonWidget _btnShare;

        [BindWidget("button_close")] ButtonWidget _btnClose;

        private Achievement mAchievement;

        public AchievementsShareDialog()
        {

        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("AchievementsForm/AchievementsShareDialog");
        }

        private void _onCloseClick(ButtonWidget button)
        {
            Destroy();
        }

        bool needShowRewardOnDestroy = true;
        protected override void _OnDestroy()
        {
            if (needShowRewardOnDestroy)
                _showReward();
            base._OnDestroy();
        }

        private void _onShareClick(ButtonWidget button)
        {
            var achievement = mAchievement;
            var socialData = new SocialPublishData(SocialPublishData.ShareType.ACHIEVEMENT,
                new string[] {
                    Common.TextManager.Singleton.GetText(AchievementProto.getAchievementTagName(achievement.id)), 
                    achievement.id.ToString(), 
                    achievement.rewardLevel.ToString() },
                null);
            // Per-network publish result is ignored; only the completion callback passed to
            // PublishToAll acts.
            SocialApi.Social_OnPublishCallback publishComplete = (SocialApi.SocialID publishSnID, bool isSuccess) =>
            {
            };
            
            SocialApi.PublishToAll(socialData, publishComplete, 
                () =>
                {   
                    _showReward();
                });

            // Cleared before Destroy so _OnDestroy does not show the reward; the publish
            // completion callback shows it instead.
            needShowRewardOnDestroy = false;
            Destroy();
        }

        void _showReward()
        {
            var rewardEffects = RewardEffectsForm.ShowRewardEffects();
            rewardEffects.SetReward(mAchievement.reward);
            // Clearing the flag keeps a later destroy from showing the effects a second time.
            needShowRewardOnDestroy = false;
        }

        public static AchievementsShareDialog Show()
        {
            return Widget.Spawn<AchievementsShareDialog>();
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            ButtonUtil.SetPressHandler(this._btnShare, _onShareClick);
            ButtonUtil.SetPressHandler(this._btnClose, _onCloseClick);
        }

        /// <summary>
        /// Returns this so it can be chained after Show.
        /// </summary>
        public AchievementsShareDialog setAchiement(Achievement achievement)
        {
            this.mAchievement = achievement;
            _txtMessage.Text = Common.TextManager.Singleton.ParseAndFormat("ACHIEVEMENTS_SHARE_REWARD_MESSAGE", FormattedText.getBold(
                                                                                  Common.TextManager.Singleton.GetText(AchievementProto.getAchievementTagName(achievement.id))));
            _txtReward.Text = this.mAchievement.reward.buildText(GameRender.IconSize.BIG);
            return this;
        }
    }
}
