// Stand-in for the tween engine library: accessors that read and write a target's tweened values.
namespace TweenEngine
{
	public interface ITweenAccessor
	{
		int GetValues(object target, int tweenType, float[] returnValues);
		void SetValues(object target, int tweenType, float[] newValues);
	}

	/// <summary>
	/// GetValues fills returnValues with the current values of tweenType and returns how many it
	/// wrote; SetValues writes them back.
	/// </summary>
	public abstract class TweenAccessor<T> : ITweenAccessor
	{
		public abstract int GetValues(T target, int tweenType, float[] returnValues);
		public abstract void SetValues(T target, int tweenType, float[] newValues);

		int ITweenAccessor.GetValues(object target, int tweenType, float[] returnValues)
		{
			return GetValues((T)target, tweenType, returnValues);
		}

		void ITweenAccessor.SetValues(object target, int tweenType, float[] newValues)
		{
			SetValues((T)target, tweenType, newValues);
		}
	}
}
