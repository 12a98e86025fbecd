/*
 * Builds the rewards screen for the current rating event from GameData.ratingEventProgress and
 * keeps its countdown running. On construction the form subscribes to server time ticks, collects
 * its EventRankRewardWidget rows and sets up the hero preview. It then fills the title, place and
 * score, and lays the active range's rewards onto the rows in order. The row whose rank bounds
 * hold the player's rank is marked, and the arrow is moved to it. Each tick recomputes the time
 * left and calls RestoreLast once the event has ended.
 */
namespace Gui.Events
{
    using System;
    using System.Collections.Generic;
    using Common;
    using GameUtils;
    using Logic;
    using Units;

    public class EventRewardsForm : MainForm
    {
        /// <summary>
        /// Progress snapshot given to _initShow. Its rank, score and range decide which reward row
        /// is active.
        /// </summary>
        protected RatingEventProgressData _ratingEventProgressData;
        /// <summary>
        /// Event taken from the progress data. While it is null, onServerTime leaves the timer
        /// label alone and never calls RestoreLast.
        /// </summary>
        protected PromoEventData _promoEvent;
        /// <summary>
        /// Reward rows in the order SelectDescendantsByType returns them. Row i shows reward i of
        /// the active range.
        /// </summary>
        protected IList<EventRankRewardWidget> _rankRewards;

        [BindWidget("title")]
        protected InfoTitleWidget _title;
        [BindWidget("hero")]
        protected HeroWidget _hero;
        [BindWidget("label_player_place")]
        protected TextWidget _playerPlace;
        [BindWidget("label_player_score")]
        protected TextWidget _playerScore;
        [BindWidget("label_event_timer")]
        protected TextWidget _labelTimer;
        [BindWidget("active_rank_arrow")]
        protected AnchorWidget _activeRankArrow;


        public EventRewardsForm()
            : base()
        { }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            LogicSession.serverTimeEvent += onServerTime;

            // Collected before _initShow because _fillRangeRewards returns without filling
            // anything while this list is null or empty.
            _rankRewards = SelectDescendantsByType<EventRankRewardWidget>();

            _initHero();

            _initShow(GameData.ratingEventProgress);
        }

        protected override void _OnDestroyed()
        {
            LogicSession.serverTimeEvent -= onServerTime;

            base._OnDestroyed();
        }

        private void _initHero()
        {
            _hero.ViewRect = _hero.HeroObject.GetChildBBox("anims");

            var customizer = GameRender.customizer;
            // The shared customizer unpacks _heroData into its own unitData, which is read on the
            // next line, so these two calls must stay together and in this order.
            customizer.unpackUnit(_heroData);
            _hero.unitData = customizer.unitData;
            _hero.updateUnitData(true);
            _hero.HeroObject.playEyesAnim();
            _hero.Visible = true;
        }

        private void _initShow(RatingEventProgressData ratingEventProgressData)
        {
            _ratingEventProgressData = ratingEventProgressData;
            if (_ratingEventProgressData == null)
                return;

            _promoEvent = _ratingEventProgressData.PromoEvent;
            if (_promoEvent == null)
                return;

            if (_title != null)
                _title.SetInfo(_promoEvent.name, _promoEvent.desc);

            if (_playerPlace != null)
                _playerPlace.Format(_ratingEventProgressData.rank);

            if (_playerScore != null)
                _playerScore.Format(_ratingEventProgressData.score);
            
            _fillRangeRewards(_ratingEventProgressData.getActiveRange());

            // Called once directly so the timer label is filled right away rather than on the
            // first server tick.
            onServerTime(GameCore.LogicSession.serverTime);
        }

        private void _fillRangeRewards(PromoEventRange promoEventRange)
        {
            if (_rankRewards == null || _rankRewards.Count == 0)
                return;

            // Every row is cleared first, so rows past the range's reward count stay empty, and so
            // do all rows when the range is missing.
            foreach (EventRankRewardWidget rankReward in _rankRewards)
                rankReward.clear();

            if (promoEventRange == null || promoEventRange.rangeRewards == null)
                return;

            var IsActive = false;

            for (var i = 0; i < promoEventRange.rangeRewards.Count; ++i)
            {
                // Rewards beyond the last row widget are dropped.
                if (i >= _rankRewards.Count)
                    break;

                var rangeReward = promoEventRange.rangeRewards[i];
                var rankRewardWidget = _rankRewards[i];
                rankRewardWidget.setRangeReward(rangeReward);

                // A row is active only when this range is the player's range and the rank lies
                // within the inclusive bounds. For example, rank 7 matches rankmin 5 and rankmax
                // 10. If several rows match, the arrow ends on the last one.
                var isActive = promoEventRange.name == _ratingEventProgressData.range &&
                    rangeReward.rankmin <= _ratingEventProgressData.rank && _ratingEventProgressData.rank <= rangeReward.rankmax;

                rankRewardWidget.IsActive = isActive;

                if (isActive)
                {
                    IsActive = true;
                    if (_activeRankArrow != null)
                    {
                        _activeRankArrow.Y = rankRewardWidget.Y;
                        _activeRankArrow.Visible = true;
                    }
                }
            }
           

            // No row matched, so the arrow from an earlier fill is hidden.
            if (!IsActive && _activeRankArrow != null)
            {
                _activeRankArrow.Visible = false;
            }
        }

         /// <summary>
         /// Virtual so that event forms can run their own per-tick updates after this one.
         /// </summary>
         protected virtual void onServerTime(DateTime time)
        {
            if (_promoEvent != null)
            {
                // etm and serverTimeL are subtracted directly, so the difference is in server-time
                // units and goes to zero or below once the event is over.
                var timeLeft = _promoEvent.etm - GameCore.LogicSession.serverTimeL;

                if (_labelTimer != null)
                {
                    var text = TextHelper.MakeTimeDiff(GameUtils.Utils.truncateTime(timeLeft));
                    _labelTimer.Text = text;
                }

                if (timeLeft <= 0 )
                {
                    // The event is over, so the form steps back through the history.
                    RestoreLast();
                }
            }
            
        }
    }
}
