/*
 * Event form for a tournament marathon. Go opens the concerts screen, but only for tournament
 * promo events; Rewards opens TournamentMarathonRewardsForm. On every server time tick the Go
 * button text is rebuilt. While trtm scaled by 1000 is not behind the server time, a countdown
 * shows and the button carries a cached participation text with the ticket price in rubies.
 * Otherwise the countdown is hidden and the button uses a plain text id.
 */
using System;
using Common;
using static GameCore;
using GameUtils;
using Logic;

namespace Gui.Events
{
    public sealed class TournamentMarathonForm : EventForm
    {
        [BindWidget("label_go_time")]
        private TextWidget _goTime;
        
        /// <summary>
        /// Built on the first tick that has time left, then reused on later ticks.
        /// </summary>
        private string _participateByRuby;
        
        public TournamentMarathonForm() : base() { }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            
            ApplyProto("Events/TournamentMarathonForm");
        }

        protected override History.RestoreAction Store()
        {
            return new History.RestoreAction( () => {
                // Restoring respawns the form only while a promo event is active; returning false
                // tells the history that nothing was restored.
                if (hasActivePromoEvent()) {
                    Spawn<TournamentMarathonForm>();
                    return true;
                }
                return false;
            });
        }
        
        protected override void _onBtnReward(ButtonWidget btm)
        {
            if (_promoEvent != null)
                Spawn<TournamentMarathonRewardsForm>();
        }

        protected override void _onBtnGo(ButtonWidget btm)
        {
            if (_promoEvent == null || _promoEvent.EventType != PromoEventType.TYPE_TOURNAMENT)
                return;
            
            // Computed when Go is pressed and captured by the callback, so ConcertsForm gets true
            // whenever time is left, including a difference of exactly zero.
            long diff = GameData.hero.trtm * 1000L - GameCore.LogicSession.serverTimeL;
            
            HaltForm.Visualize(() => {
                ConcertsForm.Spawn(diff >= 0);
            });
        }
        
        protected override void onServerTime(DateTime time)
        {
            base.onServerTime(time);
            
            _updateButtonText();
        }

        private void _updateButtonText()
        {
            ButtonWidget.State state = ButtonWidget.State.Normal;
            bool hasMsDiff = false;
            
            long msDiff = GameData.hero.trtm * 1000L - GameCore.LogicSession.serverTimeL;
            if (msDiff >= 0) {
                bool useSeconds = false;
                
                // This is integer division: 59999 ms gives 59, so seconds are shown, while 60000
                // gives 60 and they are not.
                if (msDiff / 1000 < 60)
                    useSeconds = true;
                _goTime.Visible = true;
                _goTime.Text = TextHelper.MakeTimeDiff(Utils.truncateTime(msDiff), true, useSeconds);
                
                hasMsDiff = true;
                
                if (String.IsNullOrEmpty(_participateByRuby))
                {
                    _participateByRuby = TextManager.Singleton.GetText("EVENT_MUSBOX_PARTICIPATE") + "<br>" + GameData.ticketPrice
                        + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG);

                    // The whole participation text is made 4 smaller in font size.
                    _participateByRuby = FormattedText.changeFontSize(_participateByRuby, -4);
                }
            }
            else
                _goTime.Visible = false;

            if (hasMsDiff)
                _btnGo.Text = _participateByRuby;
            else
                _btnGo.TextId = "EVENT_MUSBOX_PARTICIPATE";
            
            _btnGo.SetState(state);
        }
    }
}
