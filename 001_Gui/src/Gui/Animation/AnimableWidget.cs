/*
 * Plays a named tween prototype on a canvas widget by tweening its rotation, scale, shift and
 * color. Each update rebuilds the canvas transform from those values. A start can be delayed, in
 * which case per-frame ticks count down before the tween is actually added to the manager. Tween
 * callbacks mark start and completion. Completion is reported to subclasses and listeners two
 * updates after the tween finishes, through a pair of flags. Stopping kills every tween on the
 * widget and always reports completion.
 */
using System;
using UnityEngine;
using TweenEngine;
using Animations;


namespace Gui.Animation
{
	[TypeName("animable")]
	public class AnimableWidget : CanvasWidget
	{
		/// <summary>
		/// Maps each TweenTarget onto the widget's geometry fields. The count that GetValues
		/// returns is the number of floats it has filled.
		/// </summary>
		public sealed class TweenAccessor : TweenEngine.TweenAccessor<AnimableWidget>
		{
			public override int GetValues(AnimableWidget target, int tweenTarget, float[] returnValues)
			{
				switch ((TweenTarget)tweenTarget)
				{
					case TweenTarget.Color:
						// The color is packed with alpha first, then r, g and b. SetValues reads
						// it back in the same order.
						returnValues[0] = target._geometryColor.a;
						returnValues[1] = target._geometryColor.r;
						returnValues[2] = target._geometryColor.g;
						returnValues[3] = target._geometryColor.b;
						return 4;

					case TweenTarget.Shift:
						returnValues[0] = target._geometryShift.x;
						returnValues[1] = target._geometryShift.y;
						return 2;

					case TweenTarget.Scale:
						returnValues[0] = target._geometryScale.x;
						returnValues[1] = target._geometryScale.y;
						return 2;

					case TweenTarget.Rotation:
						returnValues[0] = target._geometryRotation.x;
						returnValues[1] = target._geometryRotation.y;
						returnValues[2] = target._geometryRotation.z;
						returnValues[3] = target._geometryRotation.w;
						return 4;

					default:
						Log.e("Invalid tween target");
						return 0;
				}
			}

			public override void SetValues(AnimableWidget target, int valueCode, float[] newValues)
			{
				switch ((TweenTarget)valueCode)
				{
					case TweenTarget.Color:
						// The Color constructor takes r, g, b, a, so index 0 (alpha) is passed
						// last.
						target._geometryColor = new Color(newValues[1], newValues[2], newValues[3], newValues[0]);
						break;

					case TweenTarget.Shift:
						target._geometryShift = new Geom2d.Vector(newValues[0], newValues[1]);
						break;

					case TweenTarget.Scale:
						target._geometryScale = new Geom2d.Vector(newValues[0], newValues[1]);
						break;

					case TweenTarget.Rotation:
						target._geometryRotation.Set(newValues[0], newValues[1], newValues[2], newValues[3]);
						break;

					default:
						Log.e("Invalid tween target");
						break;
				}
			}
		}

		public event Action<AnimableWidget> animationStarted;
		public event Action<AnimableWidget> animationCompleted;

		enum State
		{
			Idle,
			Delayed,
			Started
		}

		public AnimableWidget() { Register(); }

		/// <summary>
		/// Shared by all instances, so the accessor is registered with the tween engine only the
		/// first time a widget is created.
		/// </summary>
		private static bool _registered = false;

		static public void Register()
		{
			if (!_registered)
			{
				_registered = true;
				Tween.RegisterAccessor(typeof(AnimableWidget), new TweenAccessor());
			}
		}

		[BindAttribute("animation")]
		protected string _defaultAnim;

		[BindAttribute("loop")]
		protected bool _loop;

        public bool Loop { get { return _loop; } }

		[BindAttribute("auto_start")]
		protected bool _autoStart;

        public bool AutoStart { get { return _autoStart; } }

		[BindAttribute("start_delay")]
		protected float _startDelay;

		/// <summary>
		/// Counts elapsed time only while the state is Delayed, and is reset on each start.
		/// </summary>
		float _startTimer = .0f;

		State _state;

		[BindAttribute("geometry_rotation")]
		protected Vector4 _geometryRotation = new Vector4(0, 0, 0, 0);

		[BindAttribute("geometry_scale")]
		protected Geom2d.Vector _geometryScale = new Geom2d.Vector(1.0f, 1.0f);

		[BindAttribute("geometry_shift")]
		protected Geom2d.Vector _geometryShift = new Geom2d.Vector(0.0f, 0.0f);

		[BindAttribute("geometry_color")]
		protected Color _geometryColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        public Vector4 GeometryRotation { get { return _geometryRotation; } set { _geometryRotation = value; } }
        public Geom2d.Vector GeometryScale { get { return _geometryScale; } set { _geometryScale = value; } }
        public Geom2d.Vector GeometryShift { get { return _geometryShift; } set { _geometryShift = value; } }
        public Color GeometryColor { get { return _geometryColor; } set { _geometryColor = value; } }

		ITweenProto _animationProto = null;

		/// <summary>
		/// Completion is passed through two flags so that it is handled on the second OnUpdate
		/// after the tween's complete callback, not inside that callback.
		/// </summary>
		bool _scheduleAnimationCompletedEvent = false;
		bool _fireAnimationCompletedEvent = false;

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			if(!string.IsNullOrEmpty(_defaultAnim))
			{
				SetAnimation(_defaultAnim);
			}

			if (_autoStart)
			{
				_StartAnimation(_startDelay);
			}
		}

		protected override void _OnDestroy()
		{
			base._OnDestroy();
			animationStarted = null;
			animationCompleted = null;

			StopAnimation();
		}

		/// <summary>
		/// Once the timer reaches the delay, the widget calls _StartAnimation(0), which spawns and
		/// adds a fresh tween.
		/// </summary>
		void _TickStartTimer( float delta )
		{
			if (_state != State.Delayed)
			{
				return;
			}

			if (_startTimer < _startDelay)
			{
				_startTimer += delta;
				return;
			}
			
			// Setting Idle first keeps _StartAnimation from calling StopAnimation, which would
			// report completion for an animation that never ran.
			_state = State.Idle;

			_StartAnimation(.0f);
		}

        private void UpdateCanvasTransform()
        {
            ClearTransform();

            // Rotation and scale are applied around the center of the local rect: translate to the
            // origin, transform, shift, then translate back.
            Geom2d.Vector pivot = LocalRect.Center;

            ApplyTransform(Matrix2D.Translate(-pivot));
            // Only the first component of the rotation vector is used, taken as degrees.
            ApplyTransform(Matrix2D.Rotate(Mathf.Deg2Rad * _geometryRotation[0]));
            ApplyTransform(Matrix2D.Scale(_geometryScale.x, _geometryScale.y));
            ApplyTransform(Matrix2D.Translate(_geometryShift));
            ApplyTransform(Matrix2D.Translate(pivot));

            CanvasColor(_geometryColor);
        }

		public override void OnUpdate( float delta)
		{
			base.OnUpdate(delta);

            UpdateCanvasTransform();
			_TickStartTimer(delta);

			_TryHandleAnimationComplete();
		}

		void _HandleAnimationStart()
		{
			_state = State.Started;

			OnAnimationStarted();

			if (animationStarted != null)
			{
				animationStarted(this);
			}
		}

		/// <summary>
		/// The first call after scheduling only moves the flag along, and the next call fires
		/// completion.
		/// </summary>
		void _TryHandleAnimationComplete()
		{
			if (_scheduleAnimationCompletedEvent)
			{
				_scheduleAnimationCompletedEvent = false;
				_fireAnimationCompletedEvent = true;
			}
			else if (_fireAnimationCompletedEvent)
			{
				_fireAnimationCompletedEvent = false;
				_HandleAnimationComplete();
			}
		}

		void _HandleAnimationComplete()
		{
			_scheduleAnimationCompletedEvent = false;
			_fireAnimationCompletedEvent = false;
			_state = State.Idle;
			
			OnAnimationCompleted();

			if (animationCompleted != null)
			{
				animationCompleted(this);
			}
		}

		/// <summary>
		/// Restarting a running or delayed animation first stops it, which raises the completion
		/// event. A null prototype or a null spawned tween logs an error and leaves the state Idle.
		/// </summary>
		void _StartAnimation(float delay)
		{
			if (_state != State.Idle)
			{
				StopAnimation();
			}

			if (_animationProto == null)
			{
				Log.e("Failed to start animation: Animation prototype not set.");
				return;
			}

			IBaseTween tween = _animationProto.SpawnTween(this, _loop);

			if (tween == null)
			{
				Log.e("Failed to start animation: spawned animation is null.");
				return;
			}

			_startTimer = .0f;
			// The bound start_delay is overwritten on every start. A delayed start therefore
			// leaves _startDelay at 0 once it actually runs.
			_startDelay = Mathf.Clamp( delay, .0f, float.MaxValue);

			// On the delayed path, the tween spawned here is not added to the manager. The later
			// tick spawns a new one.
			if (_startTimer < _startDelay)
			{
				_state = State.Delayed;
				return;
			}

            tween.SetCallbackTriggers_Late(TweenCallback.TW_EVENT_START | TweenCallback.TW_EVENT_COMPLETE);
			tween.SetCallback_Late(_HandleTweenEvent);

            TweenManagerAccessor.Manager().Add(tween);
        }

		void _HandleTweenEvent(int eventType, IBaseTween tween)
		{
			if (eventType == TweenCallback.TW_EVENT_START)
			{
				_HandleAnimationStart();
			}
			else if (eventType == TweenCallback.TW_EVENT_COMPLETE)
			{
				_scheduleAnimationCompletedEvent = true;
			}
		}

		public void StartAnimation()
		{
			_StartAnimation(.0f);
		}

		public void StartAnimation(string animationId)
		{
			SetAnimation(animationId);
			_StartAnimation(.0f);
		}

		/// <summary>
		/// Completion handlers and listeners run on every call, even when nothing was playing.
		/// </summary>
		public void StopAnimation()
		{
			TweenManagerAccessor.Manager().KillTarget(this);
			_HandleAnimationComplete();
        }

		public bool IsStarted()
		{
			return _state != State.Idle;
		}

		public void SetAnimation(string animationId)
		{
			if (string.IsNullOrEmpty(animationId))
			{
				Log.e("Failed to set animation: Invalid animationId.");
				return;
			}

			ITweenProto proto = TweenProto.Get(animationId);

			if (proto == null)
			{
				Log.e("Failed to set animation: Animation \"{0}\" not found.", animationId);
				return;
			}

			SetAnimation(proto);
		}

		public void SetAnimation(ITweenProto animationProto)
		{
			if (animationProto == null)
			{
				Log.e("Failed to set animation: Passed animationProto is null.");
				return;
			}

			_animationProto = animationProto;
		}

		public virtual void OnAnimationStarted() { }
		public virtual void OnAnimationCompleted() { }
	}
}
