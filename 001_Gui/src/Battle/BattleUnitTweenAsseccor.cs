/*
 * Lets the tween engine read and write a battle unit's current position. Registrate installs one
 * accessor for BattleUnit. GetValues copies x, or x and y, into the engine's buffer and returns
 * how many values it wrote. SetValues writes the tweened values back through SetCurPos.
 */
using TweenEngine;

namespace Battle
{
    /// <summary>
    /// Tween types of a battle unit's position.
    /// </summary>
    public static class UnitTweenAccessor
    {
        public const int POS_X = 1;
        public const int POS_XY = 2;
    }

    /// <summary>
    /// Exposes a battle unit's position to the tween engine.
    /// </summary>
    public class BattleUnitTweenAsseccor : TweenAccessor<BattleUnit>
    {
        /// <summary>
        /// A static guard, so repeated Registrate calls register only one accessor.
        /// </summary>
        static bool mRegistrated = false;

        public static void Registrate()
        {
            if (!mRegistrated)
            {
                mRegistrated = true;
                Tween.RegisterAccessor(typeof(BattleUnit), new BattleUnitTweenAsseccor());
            }
        }

        public override int GetValues(BattleUnit target, int tweenType, float[] returnValues)
        {
            switch (tweenType)
            {
                case UnitTweenAccessor.POS_X:
                    returnValues[0] = target.CurPos.x;
                    return 1;
                case UnitTweenAccessor.POS_XY:
                    returnValues[0] = target.CurPos.x;
                    returnValues[1] = target.CurPos.y;
                    return 2;
            }
            // Any other tween type reads no values, and SetValues ignores it too.
            return 0;
        }

        public override void SetValues(BattleUnit target, int tweenType, float[] newValues)
        {
            switch (tweenType)
            {
                case UnitTweenAccessor.POS_X:
                    // Only x is tweened; y keeps the unit's current value.
                    target.SetCurPos(newValues[0], target.CurPos.y);
                    break;
                case UnitTweenAccessor.POS_XY:
                    target.SetCurPos(newValues[0], newValues[1]);
                    break;
            }
        }
    }
}
