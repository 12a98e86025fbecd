/*
 * SymbolModifier wraps an ISymbol so the tween engine can target it. SymbolTweenAccessor,
 * registered for that type by Registrate, reads and writes the symbol's current color transform
 * for three tween types: RGB shift, RGB scale, and alpha scale plus shift. GetValues and SetValues
 * use the same value order for each type.
 */
using Animations;
namespace Animations
{
	public class SymbolModifier
	{
		public SymbolModifier(ISymbol symbol)
		{
			this.symbol = symbol;
		}
		public ISymbol symbol;
	};
	
	public class SymbolTweenAccessor:TweenEngine.TweenAccessor<SymbolModifier>
	{
		public enum TweenType
		{
			COLOR_SHIFT = 1,
			COLOR_SCALE = 2,
			COLOR_ALPHA_SCALE_AND_SHIFT = 3,
		};
		/// <summary>
		/// Guards Registrate so RegisterAccessor runs only on the first call.
		/// </summary>
		static bool mRegistrated = false;
		public static void Registrate()
		{
			if (!mRegistrated)
			{
				mRegistrated = true;
				TweenEngine.Tween.RegisterAccessor (typeof(SymbolModifier), new SymbolTweenAccessor());
			}
		}

		/// <summary>
		/// Returns how many floats it wrote: 3 for shift or scale, 2 for the alpha pair, and 0 for
		/// any other type. returnValues needs room for at least 3 values.
		/// </summary>
		public override int GetValues (SymbolModifier target, int tweenType, float[] returnValues)
		{
		    switch (tweenType)
			{
				case (int)TweenType.COLOR_SHIFT:
				{
					var colorTransform = target.symbol.CurColorModifier.Color;
					returnValues[0] = colorTransform.Shift.r;
					returnValues[1] = colorTransform.Shift.g;
					returnValues[2] = colorTransform.Shift.b;
					return 3;
				}
				case (int)TweenType.COLOR_SCALE:
				{
					var colorTransform = target.symbol.CurColorModifier.Color;
					returnValues[0] = colorTransform.Scale.r;
					returnValues[1] = colorTransform.Scale.g;
					returnValues[2] = colorTransform.Scale.b;
					return 3;
				}
				case (int)TweenType.COLOR_ALPHA_SCALE_AND_SHIFT:
				{
					var colorTransform = target.symbol.CurColorModifier.Color;
					returnValues[0] = colorTransform.Scale.a;
					returnValues[1] = colorTransform.Shift.a;
					return 2;
				}
				default:
					return 0;
			}
		}

		public override void SetValues (SymbolModifier target, int tweenType, float[] newValues)
		{
			switch (tweenType)
			{
				case (int)TweenType.COLOR_SHIFT:
				{
					var colorTransform = target.symbol.CurColorModifier.Color;
					// Alpha is carried over from the current shift, and the whole transform is
					// assigned back. For example, newValues (0.2, 0.4, 0.6) with a shift alpha of
					// 1 gives a shift of (0.2, 0.4, 0.6, 1).
					colorTransform.Shift = new UnityEngine.Color(newValues[0], newValues[1], newValues[2], colorTransform.Shift.a);
					target.symbol.CurColorModifier.Color = colorTransform;
					break;
				}
				case (int)TweenType.COLOR_SCALE:
				{
					var colorTransform = target.symbol.CurColorModifier.Color;
					colorTransform.Scale = new UnityEngine.Color(newValues[0], newValues[1], newValues[2], colorTransform.Scale.a);
					target.symbol.CurColorModifier.Color = colorTransform;
					break;
				}
				case (int)TweenType.COLOR_ALPHA_SCALE_AND_SHIFT:
				{
					var colorTransform = target.symbol.CurColorModifier.Color;
					// newValues[0] goes to the scale alpha and newValues[1] to the shift alpha,
					// the same order GetValues fills them. RGB channels stay as they were.
					colorTransform.Scale = new UnityEngine.Color(colorTransform.Scale.r, colorTransform.Scale.g, colorTransform.Scale.b, newValues[0]);
					colorTransform.Shift = new UnityEngine.Color(colorTransform.Shift.r, colorTransform.Shift.g, colorTransform.Shift.b, newValues[1]);
					target.symbol.CurColorModifier.Color = colorTransform;
					break;
				}
			}
		}
	}
}
