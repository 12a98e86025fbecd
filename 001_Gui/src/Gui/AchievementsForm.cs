/*
 * Dialog that lists every achievement: it spawns one slot per achievement into a stack inside a
 * scroll view, sized to the widest slot. A separate scroll bar is kept in sync with the view in
 * both directions, every frame and on bar moves. The completed count is refreshed when an
 * "achv.claim" command update arrives. A social button and label appear only for the Google Play
 * and Game Center social APIs.
 */
using System.Linq;

namespace Gui
{
    public class AchievementsForm : DialogForm
    {
        [BindWidget("label_complete_count")] TextWidget _completeCountLabel;
        [BindWidget("label_social_info")] TextWidget _socialInfoLabel;
        [BindWidget("social_button")] ButtonWidget _socialButton;
        [BindWidget("social_logo")] ImageWidget _socialLogo;

        [BindWidget("slots_scroll")] ScrollBarWidget _scrollBarWidget;
        [BindWidget("scrollable_view")] ScrollView _scrollView;
        [BindWidget("stack")] StackWidget _stack;

        public AchievementsForm()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("AchievementsForm/AchievementsForm");
        }

        public static AchievementsForm Show()
        {
            return Widget.Spawn<AchievementsForm>();
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _scrollBarWidget.moved += _scrollMoved;

            Logic.NetworkEventDispatcher.instance.registerCommandUpdateHandler(
                "achv.claim", this, _updateAchievementsCount
                );

            ButtonUtil.SetPressHandler(_socialButton, HandleSocialButtonPress);

            _fillAchievements();
            // Placeholder that stays only when there is no achievement list; otherwise the next
            // call overwrites it.
            _completeCountLabel.Text = "0 / 0";
            _updateAchievementsCount();
            _fillSocialInfo();
        }

        private void HandleSocialButtonPress(ButtonWidget button)
        {
            // The Editor does nothing; Android needs a logged-in Google Play API and iOS a
            // logged-in Game Center API before showing the platform's achievement UI.
            if (Config.Platform.Editor)
                return;

            if (Config.Platform.Android)
            {
                if (GameCore.MainSocialApi is GooglePlaySocialApi && GameCore.MainSocialApi.isLogin)
                    GameCore.MainSocialApi.ShowAchievements();
            }
            else if (Config.Platform.iOS && GameCore.MainSocialApi is GameCenterSocialApi
                && GameCore.MainSocialApi.isLogin)
            {
                GameCore.MainSocialApi.ShowAchievements();
            }
        }

        private void _fillSocialInfo()
        {
            var api = GameCore.MainSocialApi;

            _socialLogo.ImageFrame = SocialNetworkLogo.GetFrameIndex(api);
            _socialInfoLabel.Format(GameCore.MainSocialApi.GetLocalizedName());

            // The label and button are shown only for the two integrated platform APIs; other APIs
            // still set the logo frame.
            var socialIntegrated = api is GooglePlaySocialApi || api is GameCenterSocialApi;
            _socialInfoLabel.Visible = socialIntegrated;
            _socialButton.Visible = socialIntegrated;
        }

        private void _fillAchievements()
        {
            // Layout is updated in this order so the stack and scroll view have final sizes before
            // _initScroll reads the scroll range.
            UpdateView(true);
            _createSlots();
            _stack.UpdateView(true);

            _scrollView.UpdateView(true);
            _initScroll();
        }

        private void _createSlots()
        {
            if (Logic.GameData.achivements == null)
                return;
            
            // LINQ OrderBy is a stable sort and each call re-sorts the whole sequence, so the last
            // key is primary. Claimable achievements come first, then incomplete before complete,
            // then ascending id.
            var achievements = Logic.GameData.achivements
                .OrderBy(ac => ac.id)
                .OrderBy(ac => ac.isComplete())
                .OrderBy(ac => !ac.canClaimReward());

            var width = 0f;
            foreach (var achievement in achievements)
            {
                var achievementSlot = Widget.Spawn<AchievementSlotWidget>();
                achievementSlot.initAchievement(achievement, _scrollView);
                achievementSlot.AttachTo(_stack);
                width = System.Math.Max (width, achievementSlot.Width);
            }
            // The stack is as wide as the widest slot.
            _stack.Width = width;
        }

        private void _updateAchievementsCount()
        {
            if (Logic.GameData.achivements == null)
                return;

            var completedAchievements = Logic.GameData.achivements.Count(itm => itm.isComplete());
            _completeCountLabel.Text = completedAchievements.ToString() + " / " 
                + Logic.GameData.achivements.Count.ToString();
        }

        private void _initScroll()
        {
            var range = _scrollView.GetScrollRange();
            // Bar range covers the view's vertical scroll range, starting at the top.
            _scrollBarWidget.SetRange(0, range.y);
            _scrollBarWidget.SetPos(0);
        }

        public override void OnUpdate(float delta)
        {
            base.OnUpdate(delta);
            // Copies the view's vertical position to the bar each frame, so touch scrolling in the
            // view moves the bar.
            _updateScrollBar();
        }

        private void _updateScrollBar()
        {
            if (_scrollView != null)
                _scrollBarWidget.ScrollPos = _scrollView.GetScrollPos().y;
        }

        private void _scrollMoved(ScrollBarWidget sc)
        {
            // The bar drives the view's vertical position only; horizontal scroll stays at 0.
            _scrollView.SetScrollPos(new Geom2d.Vector(0, sc.ScrollPos));
        }
    }
}
