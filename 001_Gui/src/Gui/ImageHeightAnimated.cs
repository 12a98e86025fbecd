/*
 * Animates the widget's Height toward a target with an ease-out cubic tween of duration 1.0 and
 * reports the end through a one-shot callback. The nested accessor exposes Height to the tween
 * engine as value code 0. Register installs the accessor once, on first construction. ResizeTo
 * stores the callback, refreshes the view, kills any tween still running on this widget and starts
 * a new one whose late completion trigger calls _HandleCompleteEvent.
 */
using System;
using UnityEngine;
using TweenEngine;
using Geom2d;
using Graphics;
using Animations;


namespace Gui
{
    [TypeName("image_height_anim")]
    public class ImageHeightAnimated : TiledGridImage
    {
        /// <summary>
        /// Maps tween value code 0 to Height. Any other code reads no values (GetValues returns 0)
        /// and writes nothing.
        /// </summary>
        public sealed class TweenAccessor : TweenAccessor<ImageHeightAnimated>
        {
            public override int GetValues(ImageHeightAnimated target, int tweenTarget, float[] returnValues)
            {
                if (tweenTarget == 0)
                {
                    returnValues[0] = target.Height;
                    return 1;
                }

                return 0;
            }

            public override void SetValues(ImageHeightAnimated target, int valueCode, float[] newValues)
            {
                if (valueCode == 0)
                {
                    target.Height = newValues[0];
                }
            }
        }

        public ImageHeightAnimated()
        { }

        /// <summary>
        /// Bit passed to SetCallbackTriggers_Late so completion reaches _HandleCompleteEvent, which
        /// checks the event type against the same value.
        /// </summary>
        private const int _TRIGGER_COMPLETED = 8;

        /// <summary>
        /// Static guard, so the accessor is registered once for the type however many widgets are
        /// constructed.
        /// </summary>
        private static bool _registered = false;

        private event Action<ImageHeightAnimated> _animationComplete;

        public static void Register()
        {
            if (!_registered)
            {
                _registered = true;
                Tween.RegisterAccessor(typeof(ImageHeightAnimated), new TweenAccessor());
            }
        }

        protected override void _Construct()
        {
            base._Construct();
            Register();
        }

        private void _StartAnimation(float newHeight)
        {
            // Tweens value code 0 (Height) from its current value to newHeight, easing out
            // cubically.
            var tween = Tween.To(this, 0, 1.0f).Target(newHeight).Ease(TweenEquations.easeOutCubic);
            tween.SetCallbackTriggers_Late(_TRIGGER_COMPLETED);
            tween.SetCallback_Late(_HandleCompleteEvent);
            tween.Start(Animations.TweenManagerAccessor.Manager());
        }

        private void _HandleCompleteEvent(int eventType, IBaseTween tween)
        {
            // The callback is cleared before it runs so a later tween cannot call it a second time.
            if (eventType == _TRIGGER_COMPLETED && (_animationComplete != null))
            {
                var animationComplete = _animationComplete;
                _animationComplete = null;
                animationComplete(this);
            }
        }

        private void _StopAnimation()
        {
            Animations.TweenManagerAccessor.Manager().KillTarget(this);
        }

        /// <summary>
        /// Overwrites any callback still pending from an earlier resize, then replaces the running
        /// tween, so at most one tween per widget drives Height.
        /// </summary>
        public void ResizeTo(float newHeight, Action<ImageHeightAnimated> animationComplete)
        {
            _animationComplete = animationComplete;
            UpdateView(true);
            _StopAnimation();
            _StartAnimation(newHeight);
        }

        protected override void _OnDestroy()
        {
            // With the callback cleared, a tween that completes after destruction finds null and
            // calls nothing.
            _animationComplete = null;
            base._OnDestroy();
        }
    }
}
