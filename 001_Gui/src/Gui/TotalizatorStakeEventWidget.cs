/*
 * Lays out one totalizator event: its icon, name and description, and one stake button per hero of
 * the tote. Stakes on an event are placed in steps shared by all its heroes, and curValue counts
 * the steps already used, so each press takes the next step at double the price until maxSteps is
 * reached. Init builds the buttons from committed and pending stakes, and Reset rebuilds them from
 * a given stake list. Each accepted press is reported through onStakeChanged as the bit of the
 * step taken. Tapping the touch area opens a hint built from the button stack.
 */
using System.Collections.Generic;
using static GameCore;
using Logic;
using Logic.ProtocolModels;
using UnityEngine;

namespace Gui
{
    [TypeName("stake_event")]
    public class TotalizatorStakeEventWidget : Widget
    {
		[BindWidget("icon")]
        private ImageWidget icon = null;

		[BindWidget("name")]
        private TextWidget name = null;

		[BindWidget("info")]
        private TextWidget info = null;

		[BindWidget("stake_buttons")]
        public StackWidget buttonsStack = null;

        [BindWidget("touch_area")] 
        private TouchAreaWidget _touchArea = null;

        private ToteData _tote;

        /// <summary>
        /// Number of stake steps used on this event over all heroes, counted as set bits of their
        /// stake masks; it is the step value passed to every button.
        /// </summary>
        private int curValue;
        private sbyte eventId;
        private int minStake;
        private int maxSteps;
        private GameRender.CurrencyType currencyType;
        private System.Action<int, int, int> onStakeChanged; //(heroId, eventId, newStepDeltaValue) argument

        public TotalizatorStakeEventWidget()
        {
        }

        public void Init(sbyte eventId, System.Action<int, int, int> onStakeChanged, ToteData tote)
        {
            _tote = tote;

            this.eventId = eventId;
            this.onStakeChanged = onStakeChanged;
            icon.Image = ResourceManager.Singleton.GetImage(getEventIconPath(eventId));
            name.Text = Common.TextManager.Singleton.ParseAndFormat(getEventTagName(eventId));
            info.Text = Common.TextManager.Singleton.ParseAndFormat(getEventTagDesc(eventId));

            minStake = tote.mns;
            maxSteps = tote.mxs;
            currencyType = tote.getCurrencyType();
            
            // Counts the bits of every committed and pending stake for this event; e.g. masks 0b01
            // and 0b10 on two heroes give curValue 2, so the next press costs minStake * 4.
            curValue = 0;
            if(tote.stk != null)
            {
                foreach (ToteStakeProtocolModel st in tote.stk)
                {
                    if (st.eventId == eventId)
                    {
                        for (int val = st.value; val != 0; val >>= 1)
                        {
                            if ((val & 1) != 0)
                            {
                                curValue++;
                            }
                        }
                    }
                }
            }
            foreach (ToteStakeProtocolModel st in tote.newStakes)
            {
                if (st.eventId == eventId)
                {
                    for (int val = st.value; val != 0; val >>= 1)
                    {
                        if ((val & 1) != 0)
                        {
                            curValue++;
                        }
                    }
                }
            }
            foreach (int heroId in tote.hr)
            {
                // Each hero's button starts from the sum of its committed and pending masks for
                // this event, taking 0 for whichever is absent.
                ToteStakeProtocolModel ownStake = tote.stk != null ? tote.stk.Find(item => item.eventId == eventId && item.heroId == heroId) : null;
                ToteStakeProtocolModel tempStake = tote.newStakes != null ? tote.newStakes.Find(item => item.eventId == eventId && item.heroId == heroId) : null;

                TotalizatorStakeButtonWidget btn = buttonsStack.SpawnChild<TotalizatorStakeButtonWidget>();
                btn.Init(heroId, (ownStake != null ? ownStake.value : 0) + (tempStake != null ? tempStake.value : 0), tote.mns, tote.mxs, curValue, currencyType);
                // All buttons of this event share one handler, which finds the pressed button by
                // reference.
                btn.pressed += OnButtonPressed;
            }
            buttonsStack.UpdateView(true);
        }

        /// <summary>
        /// Rebuilds the step count and every button from the given list alone, so any stake not in
        /// it, such as a pending one, leaves the display; the form clears its pending stakes along
        /// with this call.
        /// </summary>
        public void Reset(List<ToteStakeProtocolModel> toteStakes)
        {
            curValue = 0;
            if(toteStakes != null)
            {
                foreach (ToteStakeProtocolModel st in toteStakes)
                {
                    if (st.eventId == eventId)
                    {
                        for (int val = st.value; val != 0; val >>= 1)
                        {
                            if ((val & 1) != 0)
                            {
                                curValue++;
                            }
                        }
                    }
                }
            }

            for (LinkedListNode<Widget> btnNode = buttonsStack.FirstChild; btnNode != null; btnNode = btnNode.Next)
            {
                TotalizatorStakeButtonWidget stakeButton = btnNode.Value as TotalizatorStakeButtonWidget;
                if (stakeButton != null)
                {
                    ToteStakeProtocolModel ownStake = toteStakes != null ? toteStakes.Find(item => item.eventId == eventId && item.heroId == stakeButton.getHeroId()) : null;
                    stakeButton.Init(stakeButton.getHeroId(), ownStake != null ? ownStake.value : 0, minStake, maxSteps, curValue, currencyType);
                }
            }
        }

        public sbyte getEventId()
        {
            return eventId;
        }

        public static string getEventIconPath(int id)
        {
            // A negative id gives an empty string; otherwise the id is padded to two digits, e.g.
            // 3 becomes icon_03.
            return id >= 0 ? "textures/totalizator/event/icon_" + id.ToString("D2") : string.Empty;
        }

        public static string getEventGrayIconPath(int id)
        {
            return id >= 0 ? "textures/totalizator/event/icon_gray_" + id.ToString("D2") : string.Empty;
        }

        public static string getEventTagName(int id)
        {
            // Text tag for the event name, with the same two-digit padding and the same empty
            // result for negative ids.
            return id >= 0 ? "TEXTID_TOTALIZATOR_EVENT_" + id.ToString("D2") : string.Empty;
        }

        public static string getEventTagDesc(int id)
        {
            return id >= 0 ? "TEXTID_TOTALIZATOR_EVENT_DESC_" + id.ToString("D2") : string.Empty;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Totalizator/StakeEventWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if (_touchArea != null)
            {
                _touchArea.tapped += _OnTap;
            }
        }

        private void _OnTap(TouchAreaWidget w)
        {
            StakesHintForm hintForm = Spawn<StakesHintForm>();
            // The hint is capped at width 600, placed at the last touch point, and given this
            // event's button stack, minimum stake and currency.
            hintForm.SetWidthLimit(600);
            hintForm.Init(buttonsStack, minStake, currencyType);
            hintForm.SetHintedPos(w.LastTouchPos);
        }

        private void OnButtonPressed( ButtonWidget button)
        {
            // Staking is closed once the allowed-stakes time in seconds is not after the server
            // time, which is converted from milliseconds; then only a notice with -1 is shown and
            // no stake changes.
            if(_tote.getAllowStakesTime() <= GameCore.LogicSession.serverTimeL / 1000L)
            {
                TotalizatorNotifyForm.show(-1, currencyType);
            } else
            {
                // Once every step is used, further presses do nothing.
                if (curValue < maxSteps)
                {
                    var prevStep = curValue;
                    ++curValue;

                    // The pressed button gets the new step bit through IncValue, while every other
                    // button only refreshes to the next step's price; e.g. with minStake 10 the
                    // first press sets bit 0 on that hero, reports delta 1, and the other buttons
                    // then show 20.
                    for (LinkedListNode<Widget> node = buttonsStack.FirstChild; node != null; node = node.Next)
                    {
                        TotalizatorStakeButtonWidget w = node.Value as TotalizatorStakeButtonWidget;
                        if (w != null)
                        {
                            if (w == button)
                            {
                                w.IncValue(minStake, maxSteps, curValue, currencyType);
                                // The delta is the mask bit just set, 1 << prevStep, which the
                                // form multiplies by the minimum stake to update its total.
                                onStakeChanged(w.getHeroId(), getEventId(), 1 << prevStep);
                            }
                            else
                            {
                                w.SetStakeText(minStake, maxSteps, curValue, currencyType);
                            }
                        }
                    }
                }
            }
        }
    }
}
