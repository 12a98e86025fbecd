namespace Gui.Animation
{
	using UnityEngine;
	using TweenEngine;

	/// <summary>
	/// Independent tween prototype.
	/// </summary>
	public sealed class SetTweenProto : ITweenProto
	{
		/// <summary>
		/// Set tween target.
		/// </summary>
		public TweenTarget tweenTarget = TweenTarget.Invalid;
		
		/// <summary>
		/// Target values for tween to accomplish its life time.
		/// </summary>
		public float[] targetValues = new float[]{};
		
		public SetTweenProto() {}
		
		public IBaseTween SpawnTween(Widget target, bool loop)
		{
			// The target enum value is passed to the tween engine as its integer tween type.
			var tween = Tween.Set(target, (int)tweenTarget).Target(targetValues);
			if (loop)
				tween.Repeat(-1, 0f);
			return tween;
		}
	}
}
