using TweenEngine;
using Animations;
using UnityEngine;

namespace Match3
{
	/// <summary>
	/// Обертка для TweenEngine. Содержит описание функций установки и возвращения значения, а так же допустимых аргументов для них.
	/// Опираясь на значения из этого класса, строятся анимации, связанные с изменением непоррировачности элементов
	/// </summary>
    public class TweenTransparecyAccessor : TweenAccessor<TransparencyModifier>
    {
		public enum TweenType
		{
			/// <summary>
			/// Must be passed alone; any extra bits fail the exact switch match and the tween gets
			/// no values.
			/// </summary>
			TRANSPARECY = 1<<0
		}

		private static bool mRegistrated = false;
		public static void Registrate() {
			if (!mRegistrated) {
				Tween.RegisterAccessor(typeof(TransparencyModifier), new TweenTransparecyAccessor());
				mRegistrated = true;
			}
		}

        public override int GetValues(TransparencyModifier target, int tweenType, float[] returnValues)
        {
			switch(tweenType)
			{
				case (int)TweenType.TRANSPARECY:
				{
					returnValues[0] = target.Transparency;
					// One value: the element's current transparency.
					return 1;
				}
			}
			return 0;
        }

        public override void SetValues(TransparencyModifier target, int tweenType, float[] newValues)
		{
			switch (tweenType)
			{
				case (int)TweenType.TRANSPARECY:
				{
					target.Transparency = newValues[0];
					break;
				}
			}
		}
    }
}
