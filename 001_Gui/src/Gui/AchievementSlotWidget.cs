/*
 * Shows one achievement as a row in a scroll view: its progress bar, earned level stars, reward,
 * description and a claim button. initAchievement subscribes to changes in the achievement; each
 * change recomputes progress and completion and invalidates the view, and OnUpdateView redraws
 * from those values. Claiming sends an "achv.claim" query. On success it plays a star effect over
 * the newly earned level image while a wait form blocks input, then opens the share dialog and, if
 * Facebook is logged in, posts an Open Graph share. initAchievement must run before any view
 * update, because the view code reads the achievement without null checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gui
{
    [TypeName("achievement_slot")]
    public class AchievementSlotWidget : Widget
    {
        private enum AchievementLevel
        {
            None = 0,
            One = 1,
            Two = 2,
            Three = 3
        }

        /// <summary>
        /// Marker in the localized description which means the hint value is an item name to render
        /// as an icon.
        /// </summary>
        const string _ItemPrefix = "<ITM:";

        [BindWidget("image_bg_right_complete")] ImageWidget _bgCompleteImage;
        [BindWidget("image_icon_complete")] ImageWidget _iconCompleteImage;      
        [BindWidget("label_reward_title")] TextWidget _rewardTitle;      
        [BindWidget("label_complete")] TextWidget _completeLabel;      
        [BindWidget("label_reward_value")] TextWidget _rewardValue;      
        [BindWidget("label_desc")] HintedTextWidget _descLabel;   
        [BindWidget("progress_value")] TextWidget _progressValue;     
        [BindWidget("button_get")] ButtonWidget _getButton;
        [BindWidget("progress")] ProgressWidget _achevementProgress;

        private bool _isComplete;
        private float _achievementProgress;

        /// <summary>
        /// Level images 0 to 2 in order; an entry may be null if a descendant is missing, and the
        /// view loop skips those.
        /// </summary>
        private List<ImageWidget> _levelImages = new List<ImageWidget>();
        protected Logic.AbstractDataChangeNotifier _dataNotifier = new Logic.AbstractDataChangeNotifier();
        private ScrollView _view;

        public Logic.Achievement achievement;

        public AchievementSlotWidget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("AchievementsForm/AchievementSlotWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            ButtonUtil.SetPressHandler(_getButton, _getAchivement);

            _levelImages.Add(FindDescendantByName("image_level_0") as ImageWidget);
            _levelImages.Add(FindDescendantByName("image_level_1") as ImageWidget);
            _levelImages.Add(FindDescendantByName("image_level_2") as ImageWidget);
        }

        /// <summary>
        /// Whether the claim wait form is currently shown; it keeps _lockClaimState from showing or
        /// hiding the form twice.
        /// </summary>
        bool _lockClaim = false;

        public void startStarEffect(Widget target, Action onComplete)
        {
            // Returns without calling onComplete when there is no target or view, which is why the
            // claim handler locks only when both exist.
            if (target == null || _view == null)
                return;

            var point = target.LocalToScreen(Geom2d.Vector.Empty);
            point = _view.ScreenToInner(point);
            var effect = Spawn<AchievementRewardEffectWidget>();
            effect.AttachTo(_view);


            // Centres the effect over the target. For example, a 40-wide target and a 100-wide
            // effect move the point by -30 on x.
            point.Offset((target.Width - effect.Width) / 2f, (target.Height - effect.Height) / 2f);

            effect.Position = point;
            // The effect destroys itself when its animations finish, before the caller's callback
            // runs.
            effect.animationsComplete += (Gui.Animation.AnimableWidget w) =>
                                            {
                                                effect.Destroy();
                                                if (onComplete != null)
                                                    onComplete();
                                            };
            effect.StartFork();
        }

        public override void OnUpdateView()
        {
            base.OnUpdateView();
            _updateAchievementView();
        }

        public void initAchievement(Logic.Achievement ac, ScrollView view)
        {
            _view = view;

            // Drops the previous subscription so a reused slot stops listening to its old
            // achievement.
            _dataNotifier.clearAllData();

            achievement = ac;
            _dataNotifier.addDataToListen(achievement, _onAchievementChange, true);
        }

        bool _onAchievementChange(Logic.Event evt)
        {
            _updateAchievement();
            return false;
        }

        private void _updateAchievement()
        {
            if (achievement == null)
                return;

            _achievementProgress = 0;
            // Guards against division by zero, leaving progress at 0. For example, progress 3 of 4
            // gives 0.75.
            if (achievement.progressMax > 0)
                _achievementProgress = (float)achievement.progress / (float)achievement.progressMax;

            _isComplete = achievement.isComplete();
            InvalidateView();
        }

        private void _updateAchievementView()
        {
            _achevementProgress.Value = _achievementProgress;

            for (int i=0; i<_levelImages.Count ; i++)
            {
                var image =  _levelImages[i];
                if (image == null)
                    continue;

                // Level i is lit (frame 1) when i is at most rewardLevel - 1. For example,
                // rewardLevel 2 lights images 0 and 1 and leaves image 2 unlit.
                image.ImageFrame = (uint)(i <= (achievement.rewardLevel - 1) ? 1 : 0);
            }

            if (achievement != null && achievement.reward != null)
                _rewardValue.Text = achievement.reward.buildText(Logic.GameRender.IconSize.BIG);

            _rewardTitle.Visible = !_isComplete;
            _rewardValue.Visible = !_isComplete;

            _iconCompleteImage.Visible = _isComplete;
            _bgCompleteImage.Visible = _isComplete;
            _completeLabel.Visible = _isComplete;
            // The claim button appears when an earned level has not yet had its reward claimed;
            // the progress bar is hidden while the button shows or once the achievement is
            // complete.
            _getButton.Visible = achievement.rewardLevel < achievement.level && achievement.level > 0;
            _achevementProgress.Visible = !_isComplete && !_getButton.Visible;

            _progressValue.Text = achievement.progress.ToString() + " / " + achievement.progressMax.ToString();

            _updateDescription();
        }

        private void _updateDescription()
        {
            var tag = Logic.AchievementProto.getAchievementTagDesc(achievement.id);
            var text = Common.TextManager.Singleton.GetText(tag);
            var isItem = false;

            // An item marker is removed and recorded. Every '>' in the text is then stripped, not
            // only the one that closed the marker.
            if (text.IndexOf(_ItemPrefix) >= 0)
            {
                text = text.Replace(_ItemPrefix, null);
                isItem = true;
            }

            text = text.Replace(">", null);
            text = Common.TextManager.Singleton.ParseAndFormat(text, new Stack<string>(), new Common.ContextKeyResolver((string key, ref string value, ref bool result) => {
                    result = false;
                    if (achievement.hints != null)
                    {
                        // Looks up the hint by the placeholder key and falls back to the "X" hint.
                        // If neither exists, or there are no hints, result stays false for this
                        // key.
                        var targetHint = achievement.hints.getHint(key);
                        if (targetHint == null)
                            targetHint = achievement.hints.getHint("X");

                        if (targetHint != null)
                        {
                            value = targetHint.ToString();
                            if (isItem)
                            {
                                // For item descriptions, the hint value is treated as an item name
                                // and replaced by the item's medium icon markup with its localized
                                // name colored; unknown names keep the plain value.
                                var itemProto = Logic.GameData.getItemProtoByName(value);
                                if (itemProto != null) 
                                { 
                                    var text_ = FormattedText.getColored(Common.TextManager.Singleton.GetText(itemProto.name), 0x008800);
                                    var image = Logic.GameRender.GetItemIcon(itemProto, Logic.GameRender.IconSize.MEDIUM, text_, true);
                                    value = image;
                                }
                            }
                            result = true;
                        }
                    }
                }));
            
            // Final text is the bold achievement name, a line break, then the description two font
            // sizes smaller.
            _descLabel.Text = FormattedText.getBold(Common.TextManager.Singleton.GetText(Logic.AchievementProto.getAchievementTagName(achievement.id))) 
                + "<br>"+ FormattedText.changeFontSize(text, -2);
        }

        private void _getAchivement(ButtonWidget btn)
        {
            if (achievement == null)
                return;

            // A copy is made before the query, with its reward level one higher, so the share
            // dialog and Open Graph post describe the level being claimed.
            var achievementForShare = new Logic.Achievement();
            achievementForShare.id = achievement.id;
            achievementForShare.reward = new Logic.RewardData();
            achievementForShare.reward.parse(achievement.reward, false);
            achievementForShare.rewardLevel = achievement.rewardLevel + 1;

            GameCore.NetworkClient.SendQuery("achv.claim", new Logic.ProtocolModels.AchievementClaimRewardRequestProtocolModel(){id = achievement.id}, true, 0x000a).addEventListener((Logic.Event evt) =>
                {


                    var networkQueryEvent = evt as Logic.NetworkQueryEvent;
                    if (networkQueryEvent.isSuccess)
                    {
                        // Reads rewardLevel when the response arrives. An index outside the level
                        // images logs an error and skips the effect and the share.
                        var levelImageIndex = achievement.rewardLevel - 1;
                        if (levelImageIndex  < 0  || levelImageIndex >= _levelImages.Count)
                        {
                            Debug.LogError("Unexpectable reward level " + achievement.rewardLevel.ToString());
                            return true;
                        }

                        var levelImage = _levelImages[levelImageIndex];
                        // Lock only when startStarEffect will actually run and later call back to
                        // unlock; otherwise the wait form would never be hidden.
                        _lockClaimState(levelImage != null && _view != null);
                        startStarEffect(levelImage, () =>
                            {
                                _lockClaimState(false);
                                AchievementsShareDialog.Show().setAchiement(achievementForShare);
                            });

                        var socialApi = SocialApi.InstanceOf<FacebookSocialApi>();
                        if (socialApi.isLogin)
                            socialApi.SendOpenGraph(SocialPublishData.ShareType.ACHIEVEMENT, achievementForShare.getId().ToString() + "/" + achievementForShare.rewardLevel.ToString());
                    }
                    return true;
                });
        }

        private void _lockClaimState(bool lockState)
        {
            // No-op when the state is unchanged, so show and hide under the "ClaimAchievement" key
            // stay paired.
            if (lockState == _lockClaim)
                return;
				
            _lockClaim = lockState;
            if (_lockClaim) { 
                WaitForm.show("ClaimAchievement");
                WaitForm.EnableClock(false);
            }
            else
                WaitForm.hide("ClaimAchievement");
        }
    }
}
