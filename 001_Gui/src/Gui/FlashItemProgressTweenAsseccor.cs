/*
 * Lets the tween engine animate a FlashItemProgressWidget's progress as a single float through
 * tween type VALUE. Register installs the accessor only once, guarded by a static flag, so later
 * calls do nothing.
 */
using TweenEngine;
using Logic;
using Common;
using UnityEngine;

namespace Gui
{
    public class FlashItemProgressTweenAsseccor : TweenAccessor<FlashItemProgressWidget>
    {
        public enum TweenType
        {
            VALUE = 1
        }

        static bool _registered = false;
        public static void Register()
        {
            if (!_registered)
            {
                _registered = true;
                Tween.RegisterAccessor(typeof(FlashItemProgressWidget), new FlashItemProgressTweenAsseccor());
            }
        }

        public override int GetValues(FlashItemProgressWidget target, int tweenType, float[] returnValues)
        {
            switch (tweenType)
            {
                // Returns how many values were written: one for VALUE and zero for any other tween
                // type, which SetValues likewise ignores.
                case (int)TweenType.VALUE:
                    returnValues[0] = target.GetProgress();
                    return 1;
            }
            return 0;
        }
        public override void SetValues(FlashItemProgressWidget target, int tweenType, float[] newValues)
        {
            switch (tweenType)
            {
                case (int)TweenType.VALUE:
                    target.SetProgress(newValues[0]);
                    break;
            }
        }
    }
}
