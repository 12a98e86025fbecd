/*
 * Plays a queue of reward effects one at a time in a single full-screen, top-layer form.
 * ShowRewardEffects returns the one live instance and spawns it if none exists. SetReward appends
 * effect descriptions to the pending queue and starts playback if nothing is showing. Each effect
 * is popped from the front and shown through one reused RewardEffectWidget. When its animation
 * ends, onEndShowEffect clears the busy flag and pops the next effect, until the queue is empty
 * and the state resets.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;
using RewardEffectDesc = Logic.GameRender.RewardEffectDesc;

namespace Gui
{
    public class RewardEffectsForm : Form
    {   private List<RewardEffectDesc> _effects;
        private RewardEffectWidget mEffectWidget = null;
        private bool isShow = false;
        public RewardEffectsForm() { }

        /// <summary>
        /// Cleared in _OnDestroyed, so the next ShowRewardEffects spawns a fresh form instead of
        /// returning a destroyed one.
        /// </summary>
        private static RewardEffectsForm _instance = null;

        protected override void _ConstructHierarchy()
        {
            // The form neither wants nor consumes touches, so input passes through to whatever
            // lies beneath while effects play.
            ConsumeTouches = false;
            WantTouches = false;
            Layer = Gui.Layer.Top;
            AutoSize = WidgetAutoSize.Fill;
            base._ConstructHierarchy();
        }
        protected override void _OnDestroyed()
        {
            _instance = null;
            base._OnDestroyed();
        }

        public static RewardEffectsForm ShowRewardEffects()
        {
            if (_instance == null)
            {   _instance = Widget.Spawn<RewardEffectsForm>();
            }
            return _instance;
        }

        public void SetReward(RewardData reward)
        {
            SetReward(GetRewardEffects(reward));
        }

        public static List<RewardEffectDesc> GetRewardEffects(RewardData reward)
        {
            List<RewardEffectDesc> effects = GameRender.GetEffectsDesc(reward, GameRender.IconSize.BIG, false);
            return effects;
        }

        public void SetReward(List<RewardEffectDesc> effects)
        {
            _appendEffects(effects);
            _ShowEffect();
        }

        private void _appendEffects(List<RewardEffectDesc> effects)
        {
            // With no pending effects, the caller's list object itself becomes the queue and is
            // drained by _ShowEffect. Otherwise its items are appended, e.g. [A,B] pending plus
            // [C] gives [A,B,C].
            if (_effects == null || _effects.Count == 0)
            {
                _effects = effects;
            }
            else
            {
                foreach (RewardEffectDesc e in effects)
                {
                    _effects.Add(e);
                }
            }
        }
        private void _closeForm()
        {
            isShow = false;
            _effects = null;
        }

        private void _ShowEffect()
        {
            
            // A call made while an effect is animating only queues; the running animation's end
            // callback picks up the new items.
            if (isShow)
            {
                return;
            }

            if (_effects == null || _effects.Count == 0)
            {
                _closeForm();
                return;
            }

            RewardEffectDesc eff = null;
            // Null entries are skipped. If the list holds only nulls, it ends empty and the form
            // resets below.
            while (eff == null && _effects.Count > 0)
            {  
                eff = _effects[0];
                _effects.RemoveAt(0);
            }
            if (eff == null)
            {
                _closeForm();
                return;
            }
            isShow = true;
            if (mEffectWidget == null)
            {
                mEffectWidget = Widget.Spawn<RewardEffectWidget>();
                mEffectWidget.AttachTo(this);
                mEffectWidget.VertAnchor = WidgetVertAnchor.Center;
                mEffectWidget.HorzAnchor = WidgetHorzAnchor.Center;
            }
          
            mEffectWidget.SetText(eff.text);
            mEffectWidget.SetIcon(eff.image);
            
            // Example: SetReward([A,B]) while idle shows A, and SetReward([C]) during A appends C.
            // A's end shows B, B's end shows C, and C's end finds the queue empty and resets.
            mEffectWidget.StartAnimation(onEndShowEffect);
        }
        private void onEndShowEffect()
        {
            // The flag must drop first; otherwise _ShowEffect would return at once and the queue
            // would stall.
            isShow = false;
            _ShowEffect();
        }
    }
    
}
