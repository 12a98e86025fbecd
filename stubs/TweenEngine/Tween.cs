// Stand-in for the tween engine library: a tween of one target's values through its registered accessor.
using System;
using System.Collections.Generic;

namespace TweenEngine
{
	public sealed class Tween : BaseTween
	{
		const int MAX_VALUES = 16;

		static readonly Dictionary<Type, ITweenAccessor> _accessors = new Dictionary<Type, ITweenAccessor>();

		object _target;
		int _type;
		ITweenAccessor _accessor;
		bool _isFrom;
		float[] _targetValues = new float[0];
		TweenEquation _equation = Equations.Quad.INOUT;
		int _count;
		readonly float[] _startValues = new float[MAX_VALUES];
		readonly float[] _endValues = new float[MAX_VALUES];
		readonly float[] _buffer = new float[MAX_VALUES];

		Tween()
		{
		}

		public static void RegisterAccessor(Type someClass, ITweenAccessor accessor)
		{
			_accessors[someClass] = accessor;
		}

		/// <summary>Tweens the values of tweenType from where they are when the delay ends to the Target values.</summary>
		public static Tween To(object target, int tweenType, float duration)
		{
			Tween tween = new Tween();
			tween._target = target;
			tween._type = tweenType;
			tween._accessor = _FindAccessor(target);
			tween.duration = duration;
			return tween;
		}

		/// <summary>Tweens the values of tweenType from the Target values back to where they are.</summary>
		public static Tween From(object target, int tweenType, float duration)
		{
			Tween tween = To(target, tweenType, duration);
			tween._isFrom = true;
			return tween;
		}

		/// <summary>Sets the Target values at once (after the delay).</summary>
		public static Tween Set(object target, int tweenType)
		{
			return To(target, tweenType, 0);
		}

		/// <summary>Calls the callback once, when the delay ends.</summary>
		public static Tween Call(TweenCallback.OnEvent callback)
		{
			Tween tween = new Tween();
			tween.callback = callback;
			tween.callbackTriggers = TweenCallback.TW_EVENT_START;
			return tween;
		}

		/// <summary>Changes nothing; its delay holds a place in a timeline.</summary>
		public static Tween Mark()
		{
			return new Tween();
		}

		static ITweenAccessor _FindAccessor(object target)
		{
			ITweenAccessor accessor;
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				if (_accessors.TryGetValue(type, out accessor))
					return accessor;
			}
			throw new ArgumentException("No TweenAccessor registered for " + target.GetType());
		}

		public Tween Target(params float[] targetValues)
		{
			_targetValues = (float[])targetValues.Clone();
			return this;
		}

		public Tween Delay(float delay)
		{
			this.delay = delay;
			return this;
		}

		public Tween Ease(TweenEquation equation)
		{
			_equation = equation;
			return this;
		}

		public Tween Repeat(int count, float delay)
		{
			repeatCnt = count;
			repeatDelay = delay;
			return this;
		}

		public Tween SetCallback(TweenCallback.OnEvent callback)
		{
			this.callback = callback;
			return this;
		}

		public Tween SetCallbackTriggers(int flags)
		{
			callbackTriggers = flags;
			return this;
		}

		public Tween Start(TweenManager manager)
		{
			manager.Add(this);
			return this;
		}

		public float GetDuration()
		{
			return duration;
		}

		internal override bool ContainsTarget(object target, int tweenType)
		{
			return _target != null && _target == target && (tweenType < 0 || tweenType == _type);
		}

		protected override void Begin()
		{
			if (_accessor == null)
				return;

			_count = _accessor.GetValues(_target, _type, _startValues);
			for (int i = 0; i < _count; i++)
			{
				_endValues[i] = _startValues[i];
				if (i < _targetValues.Length)
				{
					if (_isFrom)
						_startValues[i] = _targetValues[i];
					else
						_endValues[i] = _targetValues[i];
				}
			}
		}

		protected override void UpdateValues(float time)
		{
			if (_accessor == null)
				return;

			float k = _equation.Compute(duration > 0 ? time / duration : 1f);
			for (int i = 0; i < _count; i++)
				_buffer[i] = _startValues[i] + (_endValues[i] - _startValues[i]) * k;
			_accessor.SetValues(_target, _type, _buffer);
		}
	}
}
