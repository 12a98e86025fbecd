// Stand-in for the tween engine library: what tweens and timelines share (delay, repeat, callbacks, stepping).
using System;

namespace TweenEngine
{
	public interface IBaseTween
	{
		void SetCallback_Late(TweenCallback.OnEvent callback);
		void SetCallbackTriggers_Late(int flags);
		/// <summary>Time reached inside the current iteration, from 0 to the duration.</summary>
		float GetCurrentTime();
	}

	/// <summary>
	/// Runs the delay once, then repeatCnt + 1 iterations of the duration (repeatCnt -1: for ever)
	/// with repeatDelay between them. Each iteration fires START, each step UPDATE, the end COMPLETE,
	/// each only if its bit is in the callback triggers.
	/// </summary>
	public abstract class BaseTween : IBaseTween
	{
		protected float delay;
		protected float duration;
		protected int repeatCnt;
		protected float repeatDelay;
		protected TweenCallback.OnEvent callback;
		protected int callbackTriggers = ~0;

		bool begun;
		bool iterating;
		bool finished;
		bool killed;
		int step;
		float waitLeft;
		float currentTime;

		public void SetCallback_Late(TweenCallback.OnEvent callback)
		{
			this.callback = callback;
		}

		public void SetCallbackTriggers_Late(int flags)
		{
			callbackTriggers = flags;
		}

		public float GetCurrentTime()
		{
			return currentTime;
		}

		public void Kill()
		{
			killed = true;
		}

		internal bool IsDone
		{
			get { return killed || finished; }
		}

		/// <summary>Delay, all iterations and the pauses between them; infinite for an endless repeat.</summary>
		internal float FullDuration()
		{
			if (repeatCnt < 0)
				return float.PositiveInfinity;
			return delay + duration * (repeatCnt + 1) + repeatDelay * repeatCnt;
		}

		internal void Reset()
		{
			begun = false;
			iterating = false;
			finished = false;
			step = 0;
			currentTime = 0;
			waitLeft = delay;
		}

		internal abstract bool ContainsTarget(object target, int tweenType);

		/// <summary>Called once when the delay is over, before the first iteration.</summary>
		protected virtual void Begin()
		{
		}

		protected virtual void BeginIteration()
		{
		}

		/// <summary>Sets the state reached at time (0..duration) of the current iteration.</summary>
		protected abstract void UpdateValues(float time);

		internal void Step(float delta)
		{
			if (killed || finished)
				return;

			if (!begun)
			{
				waitLeft -= delta;
				if (waitLeft > 0)
					return;
				delta = -waitLeft;
				begun = true;
				Begin();
				StartIteration();
			}

			while (!killed)
			{
				if (!iterating)
				{
					waitLeft -= delta;
					if (waitLeft > 0)
						return;
					delta = -waitLeft;
					step++;
					StartIteration();
				}

				currentTime += delta;
				if (currentTime < duration)
				{
					UpdateValues(currentTime);
					Notify(TweenCallback.UPDATE);
					return;
				}

				delta = currentTime - duration;
				currentTime = duration;
				UpdateValues(duration);
				Notify(TweenCallback.UPDATE);

				if (repeatCnt >= 0 && step >= repeatCnt)
				{
					finished = true;
					Notify(TweenCallback.COMPLETE);
					return;
				}

				iterating = false;
				waitLeft = repeatDelay;
				// An endless loop of empty iterations takes one iteration per update.
				if (duration + repeatDelay <= 0)
					return;
			}
		}

		void StartIteration()
		{
			iterating = true;
			currentTime = 0;
			BeginIteration();
			Notify(TweenCallback.TW_EVENT_START);
		}

		void Notify(int type)
		{
			if (callback != null && !killed && (callbackTriggers & type) != 0)
				callback(type, this);
		}
	}
}
