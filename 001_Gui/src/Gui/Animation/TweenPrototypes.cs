/*
 * Tween prototypes that build TweenEngine objects for a Widget. Group prototypes push the tween
 * each child spawns into a sequence (queue) or a parallel (fork) Timeline. Leaf prototypes make
 * one property tween or a pause.
 */
using System;

using System.Collections.Generic;

using TweenEngine;
using UnityEngine;
using Common;

namespace Gui.Animation
{
	public abstract class TweenGroupProto : ITweenProto
	{
		public LinkedList<ITweenProto> childs = new LinkedList<ITweenProto>();

		protected void _SpawnChildTweens(Timeline timeline, Widget target)
		{
			for (var node = childs.First; node != null; node = node.Next)
			{
				// Children are spawned with loop false, so when looping is asked for, only the
				// outer timeline repeats.
				timeline.Push(node.Value.SpawnTween(target, false));
			}
		}

		public abstract IBaseTween SpawnTween(Widget target, bool loop);
	}

	public sealed class TweenQueueProto : TweenGroupProto
	{
		public override IBaseTween SpawnTween(Widget target, bool loop)
		{
			// An empty group spawns nothing and returns null.
			if (childs.Count < 1)
			{
				return null;
			}

			Timeline timeline = Timeline.CreateSequence();
			_SpawnChildTweens(timeline, target);

			if (loop)
			{
				timeline.Repeat(-1, 0);
			}

			return timeline;
		}
	}

	public sealed class TweenForkProto : TweenGroupProto
	{
		public override IBaseTween SpawnTween(Widget target, bool loop)
		{
			if (childs.Count < 1)
			{
				return null;
			}

			Timeline timeline = Timeline.CreateParallel();
			_SpawnChildTweens(timeline, target);

			if (loop)
			{
				timeline.Repeat(-1, 0);
			}

			return timeline;
		}
	}

	public sealed class SimpleTweenProto : ITweenProto
	{
		public float delay = 0;
		public float length = 0;
		public TweenTarget tweenTarget = TweenTarget.Invalid;
		public float[] targetValues = new float[0];
		public TweenEquation easingType = TweenEquations.easeNone;

		public IBaseTween SpawnTween(Widget target, bool loop)
		{
			// tweenTarget is passed to Tween.To as its integer tween type, and targetValues supply
			// the end values.
			Tween tween = Tween.To(target, (int)tweenTarget, length).Target(targetValues).Delay(delay).Ease(easingType);

			if (loop)
			{
				tween.Repeat(-1, 0);
			}

			return tween;
		}
	}

	public sealed class WaitTweenProto : ITweenProto
	{
		public float length = 0;

		public IBaseTween SpawnTween(Widget target, bool loop)
		{
			// A Mark tween has no target, so its delay of length acts as a pause inside a
			// sequence.
			Tween tween = Tween.Mark().Delay(length);

			if (loop)
			{
				tween.Repeat(-1, 0);
			}

			return tween;
		}
	}
}
