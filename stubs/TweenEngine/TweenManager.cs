// Stand-in for the tween engine library: runs the started tweens and timelines.
using System.Collections.Generic;

namespace TweenEngine
{
	public class TweenManager
	{
		readonly List<BaseTween> _tweens = new List<BaseTween>();

		public void Add(IBaseTween tween)
		{
			BaseTween baseTween = (BaseTween)tween;
			if (_tweens.Contains(baseTween))
				return;
			baseTween.Reset();
			_tweens.Add(baseTween);
		}

		/// <summary>Advances every tween by delta seconds; finished and killed ones are dropped.</summary>
		public void Update(float delta)
		{
			// Tweens added by callbacks during this update start with the next one.
			int count = _tweens.Count;
			for (int i = 0; i < count; i++)
				_tweens[i].Step(delta);
			_tweens.RemoveAll(t => t.IsDone);
		}

		/// <summary>Kills the tweens (and the timelines holding tweens) of target; tweenType -1 is any type.</summary>
		public void KillTarget(object target, int tweenType = -1)
		{
			foreach (BaseTween tween in _tweens)
			{
				if (tween.ContainsTarget(target, tweenType))
					tween.Kill();
			}
		}
	}
}
