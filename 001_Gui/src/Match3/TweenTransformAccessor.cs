/*
 * Lets the tween engine read and write the X and Y translation of one of three 2D matrices on a
 * Transform3ChangeModifier. A tween type is a bit mask joining a matrix flag with coordinate
 * flags; Registrate registers the accessor once, and later calls do nothing.
 */
using TweenEngine;
using Animations;
using UnityEngine;

namespace Match3
{
    public class TweenTransformAccessor : TweenAccessor<Transform3ChangeModifier>
    {
		/// <summary>
		/// Matrix flags use bits 0 to 2 and coordinate flags use bits 4 and 5, so they can be ORed
		/// into one tween type without clashing.
		/// </summary>
		public enum TweenType
		{
			POSITION1 = 1<<0,
			POSITION2 = 1<<1,
			POSITION3 = 1<<2
		}

		public enum CoordinateToChange
		{
			X = 1<<4,
			Y = 1<<5,
			XY = X | Y
		}
		
		private static bool mRegistrated = false;
		public static void Registrate() {
			if (!mRegistrated) {
				Tween.RegisterAccessor(typeof(Transform3ChangeModifier), new TweenTransformAccessor());
				mRegistrated = true;
			}
		}

        public override int GetValues(Transform3ChangeModifier target, int tweenType, float[] returnValues)
        {
			// Only the first matching matrix flag is used; POSITION2 | XY (50) reads Transform2's
			// m02 into slot 0 and m12 into slot 1.
			if ((tweenType & (int)TweenType.POSITION1) != 0)
			{
				if ((tweenType & (int)CoordinateToChange.X) != 0)
				{
					returnValues[0] = target.Transform1.m02;
				}
				if ((tweenType & (int)CoordinateToChange.Y) != 0)
				{
					returnValues[1] = target.Transform1.m12;
				}
				// Two slots are reported even when only one coordinate bit is set, and the other
				// slot is left untouched.
				return 2;
			}
			else
			if ((tweenType & (int)TweenType.POSITION2) != 0)
			{
				if ((tweenType & (int)CoordinateToChange.X) != 0)
				{
					returnValues[0] = target.Transform2.m02;
				}
				if ((tweenType & (int)CoordinateToChange.Y) != 0)
				{
					returnValues[1] = target.Transform2.m12;
				}
				return 2;
			}
			else
			if ((tweenType & (int)TweenType.POSITION3) != 0)
			{
				if ((tweenType & (int)CoordinateToChange.X) != 0)
				{
					returnValues[0] = target.Transform3.m02;
				}
				if ((tweenType & (int)CoordinateToChange.Y) != 0)
				{
					returnValues[1] = target.Transform3.m12;
				}
				return 2;
			}
			return 0;
        }

        public override void SetValues(Transform3ChangeModifier target, int tweenType, float[] newValues)
		{
			if ((tweenType & (int)TweenType.POSITION1) != 0)
			{
				Matrix2D m = target.Transform1;
				if ((tweenType & (int)CoordinateToChange.X) != 0)
				{
					// Passing the current value of the other axis keeps that axis unchanged; when
					// both bits are set, the Y call already sees the new X.
					m.SetTranslate(newValues[0], m.m12);
				}
				if ((tweenType & (int)CoordinateToChange.Y) != 0)
				{
					m.SetTranslate(m.m02, newValues[1]);
				}
				// The changed matrix is assigned back through the property so the modifier
				// receives it.
				target.Transform1 = m;
			}
			else
			if ((tweenType & (int)TweenType.POSITION2) != 0)
			{
				Matrix2D m = target.Transform2;
				if ((tweenType & (int)CoordinateToChange.X) != 0)
				{
					m.SetTranslate(newValues[0], m.m12);
				}
				if ((tweenType & (int)CoordinateToChange.Y) != 0)
				{
					m.SetTranslate(m.m02, newValues[1]);
				}
				target.Transform2 = m;
			}
			else
			if ((tweenType & (int)TweenType.POSITION3) != 0)
			{
				Matrix2D m = target.Transform3;
				if ((tweenType & (int)CoordinateToChange.X) != 0)
				{
					m.SetTranslate(newValues[0], m.m12);
				}
				if ((tweenType & (int)CoordinateToChange.Y) != 0)
				{
					m.SetTranslate(m.m02, newValues[1]);
				}
				target.Transform3 = m;
			}
		}
    }
}
