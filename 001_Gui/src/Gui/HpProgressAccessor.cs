/*
 * Lets tweens animate an HpProgressWidget through one tweened value, its Value, which is read and
 * written as a float without rounding.
 */
using Battle;
using Geom2d;
using Logic;
using UnityEngine;
using Common;
using TweenEngine;
using Graphics;
using Audio;

namespace Gui
{
    public class HpProgressAccessor : TweenAccessor<HpProgressWidget>
    {
        public override int GetValues(HpProgressWidget target, int tweenType, float[] returnValues)
        {
            returnValues[0] = target.Value;
            return 1;
        }

        public override void SetValues(HpProgressWidget target, int tweenType, float[] newValues)
        {
            target.Value = newValues[0];
        }
    }
}
