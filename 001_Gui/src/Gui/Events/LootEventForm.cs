/*
 * Shows the loot-type promo event and starts its fight. The restore action respawns the form only
 * while a promo event is still active. The reward button opens LootEventRewardsForm. The go button
 * starts an enemy search in the current fight region. After the base countdown, each server tick
 * also refreshes the label showing the hero's wait time from fft.
 */
namespace Gui.Events
{
    using Logic;
    using Common;

    public sealed class LootEventForm : EventForm
    {
        [BindWidget("label_go_time")]
        private TextWidget _goTime;

        public LootEventForm() : base()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Events/LootEventForm");
        }

        protected override History.RestoreAction Store()
        {
            // Respawns the form and returns true only while a promo event is active; otherwise it
            // returns false and spawns nothing.
            return () =>
            {
                if (hasActivePromoEvent())
                {
                    Spawn<LootEventForm>();
                    return true;
                }

                return false;
            };
        }

        protected override void _onBtnReward(ButtonWidget btm)
        {
            if (_promoEvent != null)
            {
                Spawn<LootEventRewardsForm>();
            }
        }

        protected override void _onBtnGo(ButtonWidget btm)
        {
            // Only a loot event starts the search, and it runs under HaltForm.Visualize.
            if (_promoEvent == null || _promoEvent.EventType != PromoEventType.TYPE_LOOT) return;

            HaltForm.Visualize(() =>
            {
                FindEnemyForm.Spawn(GameData.curFightRegion.RegionId, null);
            });
        }

        protected override void onServerTime(System.DateTime time)
        {
            base.onServerTime(time);

            _updateButtonText();
        }

        private void _updateButtonText()
        {
            var btnState = ButtonWidget.State.Normal;

            // fft is in seconds, so the server milliseconds are divided by 1000. For example, fft
            // 1000 at 940000 ms leaves 60 seconds, passed on as 0 hours, 1 minute and 0 seconds.
            int timeLeft = _heroData.fft - (int)(GameCore.LogicSession.serverTimeL / 1000);
            if (timeLeft >= 0)
            {
                var time = System.TimeSpan.FromSeconds(timeLeft);
                _goTime.Text = TextHelper.MakeTime(time.Hours, time.Minutes, time.Seconds);
                _goTime.Visible = true;
            }
            else
            {
                // A negative result means the wait is over, and the label is hidden.
                _goTime.Visible = false;
            }

            _btnGo.SetState(btnState);
        }
    }
}
