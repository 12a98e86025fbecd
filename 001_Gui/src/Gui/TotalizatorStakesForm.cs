/*
 * Runs the totalizator staking screen for one tote: it spawns an event row for each set bit of the
 * tote's event mask, a portrait and an equalizer for each hero, and keeps a running price of
 * pending stakes. Presses in the rows come back through OnStakeChanged, which updates the total,
 * the equalizers and the tote's newStakes list. Reset drops pending stakes, and Save sends every
 * nonzero button mask to the server. A server-time handler drives the scrolling status text, asks
 * for fresh tote status when the data is old, and leaves the form when battle time arrives. Spawn
 * creates the form and runs _Init, which sets the tote that the other handlers read.
 */
using System;
using System.Collections.Generic;
using Common;
using static GameCore;
using Logic;
using Logic.ProtocolModels;
using UnityEngine;

namespace Gui
{
    public class TotalizatorStakesForm : MainForm
    {
        [BindWidget("run_text")]
        private RunTextWidget runText = null;
        [BindWidget("events_stack")]
        private StackWidget eventsStack = null;
        [BindWidget("portraits_stack")]
        private StackWidget portraitsStack = null;
        [BindWidget("equaliser_stack")]
        private StackWidget equaliserStack = null;
        [BindWidget("stakes_total")]
        private TextWidget stakesTotal = null;
        [BindWidget("button_reset")]
        private ButtonWidget buttonReset = null;
        [BindWidget("button_save")]
        private ButtonWidget buttonSave = null;
        [BindWidget("curency")]
        private SwitchWidget _curencySwitch = null;

        /// <summary>
        /// One equalizer per hero id, filled in _Init from the tote's hero list; _updateEqualizer
        /// indexes it with the buttons' hero ids, which come from the same list.
        /// </summary>
        private Dictionary<int, TotalizatorEqualizerWidget> equalizers = new Dictionary<int, TotalizatorEqualizerWidget>();
        private ToteData _tote;
        /// <summary>
        /// Price of the pending stakes: the sum of pending step bits times the minimum stake.
        /// </summary>
        private int _total;

        /// <summary>
        /// Server time in milliseconds when the last status text was shown; the timer leaves the
        /// text alone for 10 seconds after it.
        /// </summary>
        private long _statusShown;
        /// <summary>
        /// Set when this form sends a status request and cleared when the response arrives, so no
        /// second request is sent while one is pending.
        /// </summary>
        private bool _toteStausRequested;
        /// <summary>
        /// Whether the countdown text has been started, after which it is updated in place instead
        /// of replaced.
        /// </summary>
        private bool _toteTimerStarted;

        public TotalizatorStakesForm()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("totalizator/totalizatorstakesform");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            buttonReset.pressed += OnResetPressed;
            buttonSave.pressed += OnSavePressed;
            // Paired with the unsubscribe in _OnDestroyed.
            Logic.LogicSession.serverTimeEvent += _onServerTime;
        }

        protected override void _OnDestroy()
        {
            if (_tote != null)
            {
                // The listener is added in _Init, so it is removed only when a tote was set.
                _tote.removeEventListener(GameEvent.TOTALIZATOR_STATUS_RESPONSE, _onDataChanged);
            }
            base._OnDestroy();
        }

        protected override void _OnDestroyed()
        {
            Logic.LogicSession.serverTimeEvent -= _onServerTime;
            base._OnDestroyed();
        }

        public bool _onDataChanged(Logic.Event evt)
        {
            if (_tote != null)
            {
                // Shows the tote's sm and jp values in the status line, each followed by the
                // currency icon.
                runText.ChangeText( TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_LED_TEXT_2") + _tote.sm + GameRender.GetCurrencyIcon(_tote.getCurrencyType()) + " "
                                   + TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_LED_TEXT_5") + _tote.jp + GameRender.GetCurrencyIcon(_tote.getCurrencyType()));
                // Marks the time so that the timer does not overwrite this text for the next 10
                // seconds.
                _statusShown = GameCore.LogicSession.serverTimeL;
                _toteStausRequested = false;
            }
            return true;
        }

        protected void _updateEqualizer()
        {
            // allComplete stays true only if each event row has at least one button with a stake;
            // with no rows it stays true.
            bool allComplete = true;
            // Per hero, the number of events with a stake on that hero; heroes with none are
            // stored as 0 so their equalizer is reset too.
            Dictionary<int, int> heroFillRate = new Dictionary<int, int>();

            for (LinkedListNode<Widget> node = eventsStack.FirstChild; node != null; node = node.Next)
            {
                TotalizatorStakeEventWidget widget = node.Value as TotalizatorStakeEventWidget;
                if (widget != null)
                {
                    bool eventStake = false;
                    for (LinkedListNode<Widget> btnNode = widget.buttonsStack.FirstChild; btnNode != null; btnNode = btnNode.Next)
                    {
                        TotalizatorStakeButtonWidget btn = btnNode.Value as TotalizatorStakeButtonWidget;
                        if (btn != null)
                        {
                            if (btn.getServerValue() > 0)
                            {
                                if (heroFillRate.ContainsKey(btn.getHeroId()))
                                {
                                    heroFillRate[btn.getHeroId()]++;
                                }
                                else
                                {
                                    heroFillRate[btn.getHeroId()] = 1;
                                }
                                eventStake = true;
                            }
                            else if (!heroFillRate.ContainsKey(btn.getHeroId()))
                            {
                                heroFillRate[btn.getHeroId()] = 0;
                            }
                        }
                    }

                    if (!eventStake)
                    {
                        allComplete = false;
                    }
                }

            }

            foreach (KeyValuePair<int, int> heroEqualizerPair in heroFillRate)
            {
                // Equalizers animate only when every event has a stake; each one is passed its
                // hero's count and 6.
                equalizers[heroEqualizerPair.Key].animate = allComplete;
                equalizers[heroEqualizerPair.Key].setValues(heroEqualizerPair.Value, 6);
            }
        }

        protected virtual void _onServerTime(DateTime time)
        {
            if (_tote != null)
            {
                // Both times are compared in seconds, since serverTimeL is in milliseconds.
                long timeLeft = _tote.getFakeBattleTime() - GameCore.LogicSession.serverTimeL / 1000L;
                if (timeLeft <= 0)
                {
                    RestoreLast();
                }
                else if (GameCore.LogicSession.serverTimeL - _statusShown > 10000)
                {
                    // In the last 60 seconds the text shows the seconds left; the first tick sets
                    // it with ChangeText and later ticks use UpdateText.
                    if (timeLeft <= 60L)
                    {
                        if (!_toteTimerStarted)
                        {
                            runText.ChangeText(Common.TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_LED_TEXT_3")
                                               + " " + timeLeft);
                            _toteTimerStarted = true;
                        }
                        else
                        {
                            runText.UpdateText(Common.TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_LED_TEXT_3")
                                               + " " + timeLeft);
                        }
                    }
                    else
                    {
                        // A new status is requested only when none is pending and the tote data is
                        // more than 300000 ms, that is 5 minutes, old.
                        if (!_toteStausRequested && (GameCore.LogicSession.serverTimeL - _tote.lastToteUpdateTime) > 300000L)
                        {
                            ToteHandler.requestToteStatus(_tote.id);
                            _toteStausRequested = true;
                        }
                        // hasValidStakes ends true only if every event row has a staked button: it
                        // is reset for each row and the scan stops at the first row without one.
                        // With no rows it stays false.
                        bool hasValidStakes = false;

                        for (LinkedListNode<Widget> node = eventsStack.FirstChild; node != null; node = node.Next)
                        {
                            TotalizatorStakeEventWidget widget = node.Value as TotalizatorStakeEventWidget;
                            if (widget != null)
                            {
                                hasValidStakes = false;
                                for (LinkedListNode<Widget> btnNode = widget.buttonsStack.FirstChild; btnNode != null; btnNode = btnNode.Next)
                                {
                                    TotalizatorStakeButtonWidget btn = btnNode.Value as TotalizatorStakeButtonWidget;
                                    if (btn != null && btn.getServerValue() > 0)
                                    {
                                        hasValidStakes = true;
                                        break;
                                    }
                                }
                                if (!hasValidStakes)
                                {
                                    break;
                                }
                            }
                        }
                        if (hasValidStakes)
                        {
                            runText.ChangeText(Common.TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_LED_TEXT_4"));
                        } else
                        {
                            runText.ChangeText(Common.TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_LED_TEXT_1"));
                        }
                    }
                }
            }
        }

        private void _Init(ToteData tote)
        {
            _tote = tote;

            _tote.addEventListener(GameEvent.TOTALIZATOR_STATUS_RESPONSE, _onDataChanged);


            sbyte eventIdx = 0;
            int totalEvents = 0;
            long ev = _tote.ev;
            while (ev != 0)
            {
                // Walks ev from bit 0 and clears each tested bit, so the loop stops once no set
                // bits remain; e.g. ev 0b1010 spawns rows for events 1 and 3.
                long mask = 1 << eventIdx;
                if ((ev & mask) != 0)
                {
                    TotalizatorStakeEventWidget evtWidget = eventsStack.SpawnChild<TotalizatorStakeEventWidget>();
                    evtWidget.Init(eventIdx, OnStakeChanged, _tote);
                    ++totalEvents;
                }
                ev &= ~mask;
                ++eventIdx;
            }

            // The switch state is chosen by the name of the currency enum value.
            _curencySwitch.Switch(_tote.getCurrencyType().ToString());

            // Portraits and equalizers are spawned in the same hero order in their two stacks.
            foreach (int heroId in _tote.hr)
            {
                HeroPortraitTotalizatorWidget hpWidget = portraitsStack.SpawnChild<HeroPortraitTotalizatorWidget>();
                hpWidget.clear();
                hpWidget.showHeroPortrait(heroId);
                hpWidget.textColor = Common.Convert.ToColor(0xFAEEC5u);

                TotalizatorEqualizerWidget equalWidget = equaliserStack.SpawnChild<TotalizatorEqualizerWidget>();
                equalizers[heroId] = equalWidget;
            }
            
            // Pending stakes already in the tote are priced in: their masks are summed and
            // multiplied by mns, e.g. masks 1 and 2 with mns 10 give 30.
            foreach (ToteStakeProtocolModel st in tote.newStakes)
            {
                _total += st.value;
            }
            _total *= _tote.mns;
            _updateTotalStakes();
            _updateEqualizer();
            eventsStack.UpdateView(true);
        }

        public static TotalizatorStakesForm Spawn(ToteData tote)
        {
            TotalizatorStakesForm f = Widget.Spawn<TotalizatorStakesForm>();
            f._Init(tote);
            return f;
        }

        protected override History.RestoreAction Store()
        {
            // Restoring from history spawns a new form for the same tote, so its pending stakes
            // carry over.
            return new History.RestoreAction(() =>
                {
                Spawn(_tote);
                return true;
                });
        }

        private void OnResetPressed(ButtonWidget button)
        {
            // Each row is rebuilt from committed stakes only, and the pending list is cleared to
            // match, so the buttons, newStakes and a zero total agree.
            foreach (Widget widget in eventsStack.ChildList)
            {
                TotalizatorStakeEventWidget evtWidget = widget as TotalizatorStakeEventWidget;
                if (evtWidget != null)
                {
                    evtWidget.Reset(_tote.stk);
                }
            }

            _tote.newStakes.Clear();

            _total = 0;
            _updateTotalStakes();
            _updateEqualizer();
        }

        private void _updateTotalStakes()
        {
            stakesTotal.Text = "" + _total + GameRender.GetCurrencyIcon(_tote.getCurrencyType());
            // Reset and Save are enabled only while the pending total is above zero.
            buttonReset.SetState((_total > 0) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            buttonSave.SetState((_total > 0) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
        }

        private void OnSavePressed(ButtonWidget button)
        {
            if (_tote.getAllowStakesTime() <= GameCore.LogicSession.serverTimeL / 1000L)
            {
                TotalizatorNotifyForm.show(-1, _tote.getCurrencyType());
            } else
            {
                // If the balance in the tote's currency is short, a message is shown and the
                // method returns with the pending stakes kept.
                if (_tote.getCurrencyType() == GameRender.CurrencyType.STARS && GameData.hero.stars < _total)
                {
                    MessageForm.BuyStars(Strings.GetErrorTag(eErrors.NOT_ENOUGH_STARS));
                    return;
                }

                if (_tote.getCurrencyType() == GameRender.CurrencyType.MONEY && GameData.hero.money < _total)
                {
                    MessageForm.Warning(Strings.GetErrorTag(eErrors.NOT_ENOUGH_MONEY));
                    return;
                }

                if (_tote.getCurrencyType() == GameRender.CurrencyType.RUBY && GameData.hero.reals < _total)
                {
                    MessageForm.BuyReals(Strings.GetErrorTag(eErrors.NOT_ENOUGH_REALS));
                    return;
                }
            }
            
            // Each nonzero button mask is sent, covering committed and pending steps together, as
            // one entry per event and hero.
            var stakes = new List<ToteStakeProtocolModel>();
            for (LinkedListNode<Widget> node = eventsStack.FirstChild; node != null; node = node.Next)
            {
                TotalizatorStakeEventWidget widget = node.Value as TotalizatorStakeEventWidget;
                if (widget != null)
                {
                    for (LinkedListNode<Widget> btnNode = widget.buttonsStack.FirstChild; btnNode != null; btnNode = btnNode.Next)
                    {
                        TotalizatorStakeButtonWidget btn = btnNode.Value as TotalizatorStakeButtonWidget;
                        if (btn != null && btn.getServerValue() > 0)
                        {
                            stakes.Add(new ToteStakeProtocolModel()
                            {
                                eventId = widget.getEventId(),
                                heroId = btn.getHeroId(),
                                value = btn.getServerValue()
                            });
                        }
                    }
                }
            }

            // No query is sent when no button has a stake.
            if (stakes.Count > 0)
            {
                NetworkClient.SendQuery("tote.setsts", new ToteSetStakesRequestProtocolModel()
                    {
                        id = _tote.id,
                        stakes = stakes
                    },
                    true, 15d);
            }
            // After sending, pending stakes are cleared and the form is left.
            _tote.newStakes.Clear();
            _total = 0;
            RestoreLast();
        }

        private void OnStakeChanged(int heroId, int eventId, int deltaStake)
        {
            // The total grows by the step's price; e.g. delta 4 with mns 10 adds 40.
            _total += deltaStake * _tote.mns;
            _updateTotalStakes();
            _updateEqualizer();
            // Pending stakes keep one entry per event and hero; deltas are distinct step bits, so
            // adding them builds the mask, e.g. deltas 1 then 4 give 5.
            ToteStakeProtocolModel stake = _tote.newStakes.Find(item => item.eventId == eventId && item.heroId == heroId);
            if (stake == null)
            {
                stake = new ToteStakeProtocolModel();
                stake.heroId = heroId;
                stake.eventId = (sbyte)eventId;
                stake.value = deltaStake;
                _tote.newStakes.Add(stake);
            }
            else
            {
                stake.value += deltaStake;
            }

        }

    }


    /// <summary>
    /// Hero equalizer bar; while animate is set, it moves to random levels on server-time ticks.
    /// </summary>
    [TypeName("tote_equalizer")]
    public class TotalizatorEqualizerWidget : ProgressWidget
    {
        public bool animate = false;
        /// <summary>
        /// Server time in milliseconds when the current tween ends; no new tween starts before
        /// then.
        /// </summary>
        private long _lastAnimateTime;

        public TotalizatorEqualizerWidget()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Totalizator/Equalizer");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            Logic.LogicSession.serverTimeEvent += _onServerTime;
        }

        protected override void _OnDestroyed()
        {
            Logic.LogicSession.serverTimeEvent -= _onServerTime;
            base._OnDestroyed();
        }

        protected virtual void _onServerTime(DateTime time)
        {
            if (animate && _lastAnimateTime < GameCore.LogicSession.serverTimeL)
            {
                // Random.Range with int arguments excludes its maximum, so the target is one of 0,
                // 1/6 and so on up to 1.
                float targetValue = UnityEngine.Random.Range(0, 7) / 6f;
                // The duration is the distance times 1.5 when rising or 2.5 when falling; e.g.
                // going from 0.5 to 1 takes 0.75, and from 0.5 to 1/6 about 0.83.
                float timeout = targetValue - Value;
                if (targetValue - Value > 0)
                {
                    timeout *= 1.5f;
                } else
                {
                    timeout *= -2.5f;
                }
                _lastAnimateTime = GameCore.LogicSession.serverTimeL + (long)(timeout * 1000);
                TweenEngine.Tween.To(this, 1, timeout)
                    .Target(targetValue).Start(Animations.TweenManagerAccessor.Manager());
            }
        }
    }

}
