// Stand-in for the tween engine library: a group of tweens run one after another or together.
using System;
using System.Collections.Generic;

namespace TweenEngine
{
	public sealed class Timeline : BaseTween
	{
		readonly bool _sequence;
		readonly List<BaseTween> _children = new List<BaseTween>();
		readonly List<float> _offsets = new List<float>();
		float _lastTime;

		Timeline(bool sequence)
		{
			_sequence = sequence;
		}

		public static Timeline CreateSequence()
		{
			return new Timeline(true);
		}

		public static Timeline CreateParallel()
		{
			return new Timeline(false);
		}

		/// <summary>In a sequence the child starts when the previous ones have ended; in parallel at once.</summary>
		public Timeline Push(IBaseTween tween)
		{
			BaseTween child = (BaseTween)tween;
			float offset = _sequence ? duration : 0;
			_children.Add(child);
			_offsets.Add(offset);
			duration = Math.Max(duration, offset + child.FullDuration());
			return this;
		}

		public Timeline Repeat(int count, float delay)
		{
			repeatCnt = count;
			repeatDelay = delay;
			return this;
		}

		internal override bool ContainsTarget(object target, int tweenType)
		{
			foreach (BaseTween child in _children)
			{
				if (child.ContainsTarget(target, tweenType))
					return true;
			}
			return false;
		}

		protected override void BeginIteration()
		{
			_lastTime = 0;
			foreach (BaseTween child in _children)
				child.Reset();
		}

		protected override void UpdateValues(float time)
		{
			for (int i = 0; i < _children.Count; i++)
			{
				float from = _offsets[i];
				float to = from + _children[i].FullDuration();
				if (time < from || _children[i].IsDone)
					continue;
				// A child whose span is over is run to its end, whatever rounding left of it.
				_children[i].Step(time >= to ? float.PositiveInfinity : time - Math.Max(_lastTime, from));
			}
			_lastTime = time;
		}
	}
}
