/*
 * Shows one tote's start screen: the name with a date, a countdown, the jackpot and stakes texts,
 * a stake total, an award hint, a member list and prev/next navigation. Spawn reuses an open
 * instance or creates one, then _Init rebinds it to the given ToteData and moves the CHANGED
 * listener from the old tote. Each server-time tick refreshes the countdown and returns to the
 * previous form once the fake battle time has passed. It also requests a new status when the last
 * update is over 300000 ms old; the following CHANGED event refreshes the status and clears the
 * request flag.
 */
using System;
using UnityEngine;

using Common;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
    public class TotalizatorStartForm : MainForm
    {
        [BindWidget("button_stakes")] private ButtonWidget _btnStakes;
        [BindWidget("members_place")] private Widget _membersPlace;
        [BindWidget("text_day_0")] private TextWidget _textDay0;
        [BindWidget("text_day_1")] private TextWidget _textDay1;
        [BindWidget("text_hour_0")] private TextWidget _textHour0;
        [BindWidget("text_hour_1")] private TextWidget _textHour1;
        [BindWidget("text_minutes_0")] private TextWidget _textMinutes0;
        [BindWidget("text_minutes_1")] private TextWidget _textMinutes1;
        [BindWidget("text_timer_1")] private TextWidget _textTimer1;
        [BindWidget("text_timer_2")] private TextWidget _textTimer2;
        [BindWidget("text_timer_3")] private TextWidget _textTimer3;
        [BindWidget("jackpot")] private TextWidget _jackpot;
        [BindWidget("text_stakes")] private TextWidget _stakes;
        [BindWidget("portrait_hero")] private HeroPortraitToteBigWidget _portraitHero;
        [BindWidget("award")] private Widget _award;
        [BindWidget("award_hint")] private ButtonWidget _awardHint;
        [BindWidget("curency")] private SwitchWidget _curencySwitch;
        [BindWidget("button_prev")] private ButtonWidget _prev;
        [BindWidget("button_next")] private ButtonWidget _next;
        [BindWidget("totalizator_name")] private TextWidget _name;
        [BindWidget("text_stake")] private TextWidget _stake;
        /// <summary>
        /// Null until _Init runs; the server-time and change handlers check it before reading any
        /// data.
        /// </summary>
        private ToteData _tote;
        /// <summary>
        /// Set when a status request goes out and cleared by the next CHANGED event, so no second
        /// request is sent while one is waiting.
        /// </summary>
        private bool _toteStausRequested = false;
        private GroupOfHeroesHelper _heroesHelper;
        /// <summary>
        /// Kept so _Init can detach the previous award-hint handler; otherwise repeated _Init calls
        /// would stack handlers on the same button.
        /// </summary>
        private Action<ButtonWidget> _awardHintHandler;

        public TotalizatorStartForm() {}

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("totalizator/totalizatorstartform");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _btnStakes.pressed += _ButtonStakesPress;
            _next.pressed += _ButtonNextPress;
            _prev.pressed += _ButtonPrevPress;
            _heroesHelper = new GroupOfHeroesHelper(_membersPlace);

            // Static event: it must be removed in _OnDestroyed, or the static delegate would keep
            // this form reachable and ticking after destruction.
            Logic.LogicSession.serverTimeEvent += _onServerTime;
        }

        protected override void _OnDestroying()
        {
            // Null if destruction happens before _OnConstructed created the helper.
            if(_heroesHelper != null)
                _heroesHelper.Dispose();

            base._OnDestroying();
        }

        protected override void _OnDestroy()
        {
            if (_tote != null)
            {
                // Detaches from the tote so it no longer calls back into this destroyed form.
                _tote.removeEventListener(GameEvent.CHANGED, _onDataChanged);
            }
            base._OnDestroy();
        }

        /// <summary>
        /// Any change refreshes the status texts and clears the pending-request flag, which allows
        /// another request after a further 300000 ms without an update.
        /// </summary>
        public bool _onDataChanged(Logic.Event evt)
        {
            if (_tote != null)
            {
                _updateStatus();
                _toteStausRequested = false;
            }
            return true;
        }

        protected override void _OnDestroyed()
        {
            Logic.LogicSession.serverTimeEvent -= _onServerTime;
            base._OnDestroyed();
        }

        protected virtual void _onServerTime(DateTime time)
        {
            if (_tote != null)
            {
                // Server time is in milliseconds; dividing by 1000 makes it comparable with the
                // battle time in seconds.
                long curTime = GameCore.LogicSession.serverTimeL / 1000;
                long battleTime = _tote.getFakeBattleTime();
                long sec = battleTime - curTime;
                // At or past battle time the form leaves through RestoreLast instead of showing a
                // zero or negative countdown.
                if (sec <= 0)
                {
                    //restore last form
                    MainForm.RestoreLast();
                }
                else
                {
                    _updateTimer();
                    // Both times are in milliseconds, so 300000 is five minutes: a tote not
                    // updated for longer triggers one status request.
                    if (!_toteStausRequested && GameCore.LogicSession.serverTimeL - _tote.lastToteUpdateTime > 300000L)
                    {
                        ToteHandler.requestToteStatus(_tote.id);
                        _toteStausRequested = true;
                    }
                }
            }
        }

        private void _updateStatus()
        {
            _jackpot.Text = _tote.jp.ToString() +
                GameRender.GetCurrencyIcon(_tote.getCurrencyType());
            _stakes.Text = _tote.sm.ToString() +
                GameRender.GetCurrencyIcon(_tote.getCurrencyType());


            // Sums the value of every stk entry, or none when stk is null, then multiplies by mns.
            // For example, entries 10 and 20 with mns 3 give 90.
            int stake = 0;
            if(_tote.stk != null)
            {
                foreach(ToteStakeProtocolModel model in _tote.stk)
                    stake += model.value;
            }

            // множитель на ставку сверху
            stake *= _tote.mns;

            _stake.Text = stake.ToString() +
                         GameRender.GetCurrencyIcon(_tote.getCurrencyType());

            // переименование кнопки
            _btnStakes.Text = TextManager.Singleton.GetText(stake > 0 ? "TEXTID_TOTALIZATOR_INCREASE" : "TEXTID_TOTALIZATOR_MAKE_STAKE");
        }

        private void _Init(ToteData tote)
        {
            if (_tote != null)
                _tote.removeEventListener(GameEvent.CHANGED, _onDataChanged);

            _tote = tote;
            _tote.addEventListener(GameEvent.CHANGED, _onDataChanged);

            _name.Text = TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_NAME", TextHelper.formatDate(LogicSession.UnixTimeToDateTime(_tote.bt * 1000d).ToLocalTime()));
           
            _updateTimer();

            _updateStatus();

            // член призовой группы
            var isAward = _tote.hr.Exists(item => item == GameData.hero.id);

            // Picks the currency switch child by the enum name of the tote's currency type.
            _curencySwitch.Switch(_tote.getCurrencyType().ToString());
            
            _portraitHero.setPortraitData(GameData.hero,
                        GameData.hero.lvl, true);
            _portraitHero.setHeroData(GameData.hero);

            // Removes the handler from the previous _Init so the button only opens the current
            // tote's award.
            if (_awardHintHandler != null)
            {
                _awardHint.pressed -= _awardHintHandler;
                _awardHintHandler = null;
            }

            var awardProto = Logic.GameData.getItemProto(_tote.pr);
            // The award shows only when the hero's id is in hr and pr resolves to an item proto;
            // otherwise no handler is attached.
            _award.Visible = isAward && awardProto != null;
            if (_award.Visible)
            {
                var hintParams = new HintParams();
                hintParams.SetParam("noPrice", true);

                // The lambda captures this call's awardProto and hintParams, so each _Init builds
                // a fresh handler.
                _awardHintHandler = w => 
                {
                    var itemHintForm = ItemHintForm.Show(awardProto, null, hintParams);
                    itemHintForm.SetHintedPos(w.ScreenPos);
                };
                _awardHint.pressed += _awardHintHandler;
            }

            _heroesHelper.SetMembers(_tote.hr);

            // Next is enabled only when this tote is the first entry of activeTotes and ni is
            // positive; a null or empty activeTotes keeps it disabled.
            _next.SetState((
                GameData.activeTotes != null && 
                GameData.activeTotes.Count > 0 && 
                _tote.id == GameData.activeTotes[0] && 
                _tote.ni > 0) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);

            // Prev depends only on pi being positive.
            _prev.SetState((_tote.pi > 0) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
        }

        private void _updateTimer()
        {
            // Battle time is in seconds and server time in milliseconds, so the battle time is
            // scaled by 1000 in long (a Unix time in ms overflows an int) before subtracting.
            TimeSpan ts = TimeSpan.FromMilliseconds((long)_tote.getFakeBattleTime() * 1000 - GameCore.LogicSession.serverTimeL);

            // With at least one whole day left, the digit pairs show days, hours and minutes;
            // otherwise they shift to hours, minutes and seconds, and the unit labels change to
            // match. For example, 1 day 3 h 5 min shows 01 03 05, and 2 h 7 min 9 s shows 02 07
            // 09.
            if(ts.Days > 0)
            {
                _textDay1.Text = (ts.Days / 10).ToString();
                _textDay0.Text = (ts.Days % 10).ToString();
                _textHour1.Text = (ts.Hours / 10).ToString();
                _textHour0.Text = (ts.Hours % 10).ToString();
                _textMinutes1.Text = (ts.Minutes / 10).ToString();
                _textMinutes0.Text = (ts.Minutes % 10).ToString();

                _textTimer1.TextId = "TEXTID_TOTALIZATOR_DAY";
                _textTimer2.TextId = "TEXTID_TOTALIZATOR_HOUR";
                _textTimer3.TextId = "TEXTID_TOTALIZATOR_MINUTE";
            }
            else
            {
                _textDay1.Text = (ts.Hours / 10).ToString();
                _textDay0.Text = (ts.Hours % 10).ToString();
                _textHour1.Text = (ts.Minutes / 10).ToString();
                _textHour0.Text = (ts.Minutes % 10).ToString();
                _textMinutes1.Text = (ts.Seconds / 10).ToString();
                _textMinutes0.Text = (ts.Seconds % 10).ToString();

                _textTimer1.TextId = "TEXTID_TOTALIZATOR_HOUR";
                _textTimer2.TextId = "TEXTID_TOTALIZATOR_MINUTE";
                _textTimer3.TextId = "TEXTID_TOTALIZATOR_SECOND";
            }
        }

        public static TotalizatorStartForm Instance()
        {
            // Returns an already open instance, or null when none is found.
            return Query(form => form is TotalizatorStartForm) as TotalizatorStartForm;
        }

        public static TotalizatorStartForm Spawn(ToteData tote)
        {
            // An open form is rebound to the new tote instead of spawning a second one.
            TotalizatorStartForm form = Instance();
            if (form == null)
                form = Spawn<TotalizatorStartForm>();
            
            form._Init(tote);
            return form;
        }

        protected override History.RestoreAction Store()
        {
            // While no results form is open, restoring reopens this tote through ToteHandler and
            // returns true if its battle time is still ahead, or false once it has passed. When a
            // results form is open, the base store is used.
            if (TotalizatorResultsForm.Instance() == null)
            {
                return () => {
                    int curTime = (int)(GameCore.LogicSession.serverTimeL / 1000);
                    if (_tote.getFakeBattleTime() > curTime)
                    {
                        ToteHandler.showTote(_tote.id, true);
                        return true;
                    }
                    return false;
                };
            }
            else
                return base.Store();
        }

        protected void _ButtonStakesPress(ButtonWidget actionButton)
        {
            TotalizatorStakesForm.Spawn(_tote);
        }

        protected void _ButtonNextPress(ButtonWidget actionButton)
        {
            // Next passes ni with true and Prev passes pi with false; both rely on the ids checked
            // for enabling in _Init.
            ToteHandler.showTote(_tote.ni, true);
        }

        protected void _ButtonPrevPress(ButtonWidget actionButton)
        {
            ToteHandler.showTote(_tote.pi, false);
        }
    }
}
