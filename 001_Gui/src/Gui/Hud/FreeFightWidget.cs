/*
 * A HUD button for free fights. It shows the PLUS_ONE text id when a free fight is available, a
 * countdown while a timer is pending, and it stays hidden otherwise. Pressing it sends the
 * "update.ff" query and refreshes at once. The hint appears only for the own hero while the button
 * is not enabled.
 */
using System;
using UnityEngine;
using Logic;

namespace Gui.Hud
{
    [TypeName("FreeFight")]
    public sealed class FreeFightWidget : LeftPartBonusButton
    {
        /// <summary>
        /// Assigned as a text id, not as literal text.
        /// </summary>
        private const string PLUS_ONE_TAG = "PLUS_ONE";

        public FreeFightWidget()
        {
            WantTouches = true;
            ConsumeTouches = true;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Hud/FreeFightWidget");
        }

        protected override void _HandleHintAreaTap(TouchAreaWidget hintArea)
        {
            base._HandleHintAreaTap(hintArea);
            _ShowHint(hintArea);
        }

        protected override void _ShowHint(TouchAreaWidget hintArea)
        {
            base._ShowHint(hintArea);
            if(_IsSelfHero() && !_enabled)
            {
                // Explains the wait while no free fight is available.
                HintHelper._freeFightsHintForm(hintArea, _actionButton, _heroData.ffl);
            }
        }

        protected override void _HandleActionButtonPress(ButtonWidget actionButton)
        {
            base._HandleActionButtonPress(actionButton);
            // The query has no payload. The label is refreshed right away from the hero data
            // already held.
            GameCore.NetworkClient.SendQuery("update.ff", null);
            _UpdateState();
        }

        /// <summary>
        /// The bar is visible while a free fight is ready or a timer is still set.
        /// </summary>
        protected override bool _visibilityCheck()
        {
            return _heroData.ff || _heroData.fft > 0;
        }

        protected override void _UpdateText()
        {
            base._UpdateText();

            if(!Visible)
                return;

            // This sets the field directly instead of calling Enabled, so no state invalidation is
            // triggered here.
            if (_heroData != null)
              _enabled = _heroData.ff;

            if(_heroData != null && _heroData.ff)
            {
                _valueLabel.TextId = PLUS_ONE_TAG;
            }
            else if(_heroData != null && _heroData.fft > 0)
            {
                string time_str = string.Empty;
                // fft is compared in seconds with server time converted from milliseconds, so the
                // result is the seconds still remaining. Example: fft 1000 and server time 990000
                // ms give 10. A negative result leaves the label empty.
                int time_passed = _heroData.fft-(int)(GameCore.LogicSession.serverTimeL/1000);
                if(time_passed >= 0)
                {
                    TimeSpan span = TimeSpan.FromSeconds(time_passed);
                    time_str = Common.TextHelper.MakeTime(span.Hours, span.Minutes, span.Seconds);
                }
                _valueLabel.Text = time_str;
            }
        }
    }
}
