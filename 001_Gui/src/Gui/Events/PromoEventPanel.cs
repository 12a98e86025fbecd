/*
 * Keeps a rating event panel on screen to match the current rating event. The socket listens to
 * GameData.RatingEvent and rebuilds its child PromoEventPanel only when the event type changes. It
 * removes the panel when there is no event or the type is TYPE_NONE. The panel listens to
 * GameData.ratingEventProgress and shows the caption, progress bar, points left, score gains and
 * next reward. Its decorator is switched by the event type name. A countdown shows for a while
 * when the end is near. Pressing the panel opens the form for the event type.
 */
using System.Collections;
using Logic;
using UnityEngine;
using System;

namespace Gui.Events
{
    [TypeName]
    public class PromoEventPanelSocket : AnchorWidget
    {
        /// <summary>
        /// Created in _Construct and cleared in _OnDestroy, which drops the listener added in
        /// _OnConstructed.
        /// </summary>
        private AbstractDataChangeNotifier ChangeNotifier;
        /// <summary>
        /// Type last applied. It is compared with each update so that the panel is rebuilt only on
        /// a type change.
        /// </summary>
        private PromoEventType Panel_PromoEventType;

        public PromoEventPanel PromoEventPanel
        {
            get;
            private set;
        }

         protected override void _Construct()
        {
            base._Construct();
            ChangeNotifier = new AbstractDataChangeNotifier();
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            ChangeNotifier.addDataToListen(GameData.RatingEvent, HandlePromoEventListChange, true);
        }

        protected override void _OnDestroy()
        {
            ChangeNotifier.clearAllData();
            base._OnDestroy();
        }

         private bool HandlePromoEventListChange(Logic.Event E)
        {
            var PromoEventDataList = (SharedValue<PromoEventData>)E.owner;
            UpdatePromoEventPanel(PromoEventDataList);
            return false;
        }

        private void UpdatePromoEventPanel(PromoEventData PromoEvent)
        {
            if (PromoEvent == null)
            {
                Panel_PromoEventType = PromoEventType.TYPE_NONE;
                DestroyPromoEventPanel();
                return;
            }

            PromoEventType EventType = PromoEvent.EventType;
            // Updates for the same type keep the existing panel.
            if (Panel_PromoEventType != EventType)
            {
                Panel_PromoEventType = EventType;
                DestroyPromoEventPanel();

                // A TYPE_NONE event leaves the socket empty.
                if (EventType != PromoEventType.TYPE_NONE)
                {
                    PromoEventPanel = SpawnChild<PromoEventPanel>();
                }
            }
        }

         private void DestroyPromoEventPanel()
        {
            if (PromoEventPanel)
            {
                PromoEventPanel.Destroy();
                PromoEventPanel = null;
            }
        }
    }

    public class PromoEventPanel : AnchorWidget
    {
        [BindWidget("EventButton")]
        protected ButtonWidget ActionButton;

        [BindWidget("RewardProgress")]
        protected ProgressWidget RewardProgress;
        [BindWidget("CaptionLabel")]
        protected TextWidget CaptionLabel;
        [BindWidget("RewardProgressLabel")]
        protected TextWidget RewardProgressLabel;
        [BindWidget("RewardProgressLabelAnimation")]
        protected Gui.Hud.ValueAnimationWidget RewardProgressLabelAnimation;
        [BindWidget("RewardLabel")]
        protected TextWidget RewardLabel;

        [BindWidget("CountdownPanel")]
        protected Widget CountdownPanel;
        [BindWidget("CountdownLabel")]
        protected TextWidget CountdownLabel;
        [BindWidget("DecoratorSwitch")]
        protected SwitchWidget Decorator;

        private AbstractDataChangeNotifier ChangeNotifier;

        /// <summary>
        /// Static, so these values are shared by all panels and survive a panel being destroyed and
        /// respawned.
        /// </summary>
        static int HeroId = 0;
        static int HeroScore = 0;

        public float CountdownDisplayTime
        {
            get
            {
                // Seconds the countdown panel stays visible; 7 when the config has no value.
                return Config.GetValue(ConfigParam.RATINGEVENT_COUNTDOWN_DISPLAY_SEC, 7f);
            }
        }

        public float CountdownThreshold
        {
            get
            {
                // The config value in seconds is multiplied by 1000. For example, the default
                // 86400 becomes 86400000, compared with the millisecond RemainingTime.
                return Config.GetValue(ConfigParam.RATINGEVENT_COUNTDOWN_TIME_SECS, 86400f) * 1000f;
            }
        }

        protected override void _Construct()
        {
            base._Construct();

            WantTouches = true;
            ConsumeTouches = true;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Events/PromoEventPanel");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if (ActionButton)
            {
                // Forwards button presses to the virtual OnPress.
                ActionButton.pressed += (ButtonWidget B) => { OnPress(); };
            }

            ChangeNotifier = new AbstractDataChangeNotifier();
            ChangeNotifier.addDataToListen(GameData.ratingEventProgress, HandleEventDataChange, true);
            // Uses the progress data at construction time to pick the decorator.
            SwitchDecorator(GameData.ratingEventProgress.PromoEvent);

            // Runs on GameCore, so the wait inside keeps going on that object's coroutine runner.
            GameCore.Instance.StartCoroutine(DisplayCountdownPanel());
        }

        protected override void _OnDestroy()
        {
            ChangeNotifier.clearAllData();
            base._OnDestroy();
        }

        public override void OnUpdate(float Delta)
        {
            base.OnUpdate(Delta);
            DisplayCountdownPanel();
        }

        private bool HandleEventDataChange(Logic.Event E)
        {
            var EventData = (RatingEventProgressData)E.owner;

            PromoEventData PromoEvent = EventData.PromoEvent;

            if (PromoEvent != null && CaptionLabel != null)
            {
                // Only the caption needs the event; the progress below updates even when the event
                // is null.
                CaptionLabel.Text = Common.TextManager.Singleton.GetText(PromoEvent.name).ToUpper();
            }

            UpdateProgress(EventData);
            return false;
        }

        protected  virtual void OnPress()
        {
            PromoEventData RatingEvent = GameData.ratingEventProgress.PromoEvent;
            if (RatingEvent == null)
            {
                Log.e("Promo event not found");
                return;
            }

            PromoEventType EventType = RatingEvent.EventType;
            switch (EventType)
            {
                case PromoEventType.TYPE_MATCH3:
                    Spawn<Gui.Events.MusBoxLiveForm>();
                    break;
                case PromoEventType.TYPE_TOURNAMENT:
                    Spawn<Gui.Events.TournamentMarathonForm>();
                    break;

                case PromoEventType.TYPE_LOOT:
                    Spawn<Gui.Events.LootEventForm>();
                    break;

                default: Log.e("Unexpected promo event type"); break;
            }
        }

        private void UpdateProgress(RatingEventProgressData EventData)
        {
            if (RewardProgress)
            {
                // For example, prg 30 and prgmax 120 fill a quarter of the bar.
                float Fraction = (float)EventData.prg / (float)EventData.prgmax;
                RewardProgress.Value = Fraction;
            }

            if (RewardProgressLabel)
            {
                // Shows the points still needed, here 90.
                RewardProgressLabel.Text = (EventData.prgmax - EventData.prg).ToString();
            }

            
            if (RewardProgressLabelAnimation)
            {
                 int score = EventData.score;
                 if (score != HeroScore)
                 {
                        // The first score seen for a different hero only records the id, so
                        // switching heroes plays no animation.
                        if (HeroId != GameData.hero.id)
                        {
                            HeroId = GameData.hero.id;
                        }
                        else
                        {
                            // For the same hero, only a rise animates. For example, 120 to 150
                            // animates +30, while a drop just stores the new score.
                            int delta = score - HeroScore;
                            if (delta> 0)
                            {
                                RewardProgressLabelAnimation.AnimateChange(delta);
                            }
                        }
                        
                        HeroScore = score;
                 }

            }
            
            if (RewardLabel)
            {
                // With no next reward, the label keeps its previous text.
                RewardData NextReward = EventData.nextPersonalReward;
                if (NextReward != null)
                {
                    RewardLabel.Text = NextReward.buildText(GameRender.IconSize.MEDIUM, true, false);
                }
            }
        }

        private void SwitchDecorator(PromoEventData RatingEvent)
        {
            PromoEventType EventType;

            if (RatingEvent == null)
            {
                EventType = PromoEventType.TYPE_NONE;
                Log.e("PromoEventData in null");
            }
            else
            {
                EventType = RatingEvent.EventType;
            }


            // The enum member name is the case name. For example, TYPE_LOOT selects the TYPE_LOOT
            // child, and a null event selects TYPE_NONE.
            string DecoratorName = EventType.ToString();

            Decorator.Switch(DecoratorName);
        }


        private IEnumerator DisplayCountdownPanel()
        {
            // Stays 0 with no rating event, so RemainingTime is negative and the panel is hidden.
            long EndTime = 0;

            PromoEventData RatingEvent = GameData.RatingEvent;
            if (RatingEvent != null)
            {
                EndTime = RatingEvent.etm;
            }

            long RemainingTime = EndTime - GameCore.LogicSession.serverTimeL;

            // Shown only while the event is still running and its end is closer than
            // CountdownThreshold.
            if (CountdownPanel && 
                RemainingTime > 0 && 
                RemainingTime < (long)CountdownThreshold)
            {
                CountdownPanel.Visible = true;
                CountdownLabel.Text = Common.TextHelper.MakeTimeDiff(RemainingTime, true, false);

                // The label is set once and not updated during this wait.
                yield return new WaitForSeconds(CountdownDisplayTime);
            }

            if (CountdownPanel)
            {
                // Hidden after the wait, or at once when the condition fails.
                CountdownPanel.Visible = false;
            }

            yield return null;
        }
    }
}
