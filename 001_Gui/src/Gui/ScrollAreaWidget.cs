/*
 * Keeps a scroll position mPos inside [mMinPos, mMaxPos], together with a normalized mValue that
 * the range maps onto. A touch drag turns the finger's offset into a value change through
 * CalculateValue and SetValue. While the finger is down, OnFixedUpdate records the per-tick change
 * as a velocity; after release it coasts with that velocity, or pulls an overshoot back into
 * [0,1]. SetPosSmooth animates mPos through the tween accessor that Register installs. Position
 * changes raise moved, and the end of a drag or coast raises finished.
 */
using System;
using Geom2d;

namespace Gui
{
	/// <summary>
	/// ScrollAreaWidget element of widget
	/// </summary>
	[TypeName("scrollarea")]
	public class ScrollAreaWidget : AnchorWidget
	{
		/// <summary>
		/// This event is emitted when the scroll area is moved by user touches
		/// or by setting the ScrollPos property.
		/// </summary>
		public event Action<ScrollAreaWidget> moved;
		/// <summary>
		/// Raised on touch End when no velocity is left; otherwise raised by OnFixedUpdate when
		/// coasting or the pull-back stops.
		/// </summary>
		public event Action<ScrollAreaWidget> finished;

		/// <summary>
		/// Subtracted from the velocity's magnitude on each fixed tick, e.g. a velocity of 0.01
		/// reaches zero after 10 ticks.
		/// </summary>
		private const float _kineticAcceleration = 0.001f;
		/// <summary>
		/// Pixels per second used to pull an overshooting value back; dividing by ScrollLength
		/// turns it into value units.
		/// </summary>
		private const float _returnSpeed = 5000;

		/// <summary>
		/// scroll area orientation
		/// </summary>
		protected ScrollAreaOrientation mOrientation = ScrollAreaOrientation.south;
		/// <summary>
		/// value between [0,1]
		/// </summary>
		protected float mValue = 0;
		/// <summary>
		/// minimum scroll value between [0,mMaxPos]
		/// </summary>
		protected float mMinPos = 0;
		/// <summary>
		/// maximum scroll value
		/// </summary>
		protected float mMaxPos = 100;
		/// <summary>
		/// current scroll position in pixels between [mMinPos,mMaxPos]
		/// </summary>
		protected float mPos = 0;

		[Bind("disable_limits")]
		public bool DisableLimits = false;
		protected bool _ignoreMove = false;

		private int _targetMovePos = 0;
		private Vector _startPos = new Vector(0, 0);
		private bool _touched = false;
		private bool _moving = false;
		/// <summary>
		/// mValue at the first Move of a drag; every later drag offset is applied relative to it.
		/// </summary>
		private float _oldValue = 0;
		/// <summary>
		/// mValue at the previous fixed tick during a drag, used to derive _kineticVelocity.
		/// </summary>
		private float _kineticValue = 0;
		private float _kineticVelocity = 0;

		/// <summary>
		/// scroll area orientation
		/// </summary>
		[Bind("orientation")]
		public ScrollAreaOrientation Orientation
		{
			get
			{
				return this.mOrientation;
			}

			set
			{
				if(this.mOrientation != value)
				{
					this.mOrientation = value;
					this.InvalidateView();
				}
			}
		}

		[Bind("range")]
		public string Range
		{
			set
			{
				// Expects "min;max" with integer parts, which Convert.ToInt32 requires; a string
				// with fewer than two parts is ignored.
				String[] values = value.Split(';');
				if(values.Length >= 2)
				{
					this.SetRange(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]));
				}
			}
		}
		
		/// <summary>
		/// Не обрабатываем атачи
		/// </summary>
		public bool IgnoreMove
		{
			get
			{
				return _ignoreMove;
			}
			set
			{
				if (_ignoreMove != value)
				{
					_ignoreMove = value;
					// Turning ignoring on in the middle of a drag snaps the value back to where
					// the drag began.
					if (_ignoreMove && _touched && _moving)
					{
						SetValue(_oldValue);
					}
				}
			}
		}

		/// <summary>
		/// Length of area to scroll.
		/// </summary>
		public float ScrollLength {get; set;}

		/// <summary>
		/// minimum scroll value between [0,mMaxPos]
		/// </summary>
		public float MinScrollPos
		{
			get
			{
				return mMinPos;
			}
			set
			{
				SetRange(value, mMaxPos);
			}
		}
		
		/// <summary>
		/// maximum scroll value
		/// </summary>
		public float MaxScrollPos
		{
			get
			{
				return mMaxPos;
			}
			set
			{
				SetRange(mMinPos, value);
			}
		}

		//---------------------------------------------
		public float ScrollPos
		{
			get
			{
				return mPos;
			}
			set
			{
				SetPos(value);
			}
		}

		private static bool _registered = false;

		public static void Register()
		{
			if(!_registered)
			{
				_registered = true;
				// Registered only once, so tween type 0 on any instance reads and writes mPos
				// through TweenAccessor.
				TweenEngine.Tween.RegisterAccessor(typeof(ScrollAreaWidget), new TweenAccessor());
			}
		}

		protected override void _Construct ()
		{
			base._Construct ();
			Register ();
		}

		private void _StartAnimation()
		{
			// Tweens type 0 to _targetMovePos over 0.5 s; each step goes through
			// TweenAccessor.SetValues into SetPos.
			TweenEngine.Tween.To(this, 0, 0.5f).
				Target(_targetMovePos).
				Ease(TweenEngine.TweenEquations.easeOutCubic).
				Start(Animations.TweenManagerAccessor.Manager());
		}

		private void _StopAnimation()
		{
			Animations.TweenManagerAccessor.Manager().KillTarget(this);
		}
		//---------------------------------------------
		/// <summary>
		/// Sets the range.
		/// </summary>
		/// <param name="theMinPos">The minimum position.</param>
		/// <param name="theMaxPos">The maximum position.</param>
		public void SetRange(float theMinPos, float theMaxPos)
		{
			mMinPos = theMinPos;
			mMaxPos = theMaxPos;

			if(mPos > mMaxPos)
			{
				SetPos(mMaxPos);
			}
			else if(mPos < mMinPos)
			{
				SetPos(mMinPos);
			}

			UpdateValue();
			InvalidateView();
		}

		public void SetPosSmooth(int thePos)
		{
			// Clears coasting so OnFixedUpdate does not keep moving while the tween runs.
			_kineticVelocity = 0;
			if (thePos == mPos)
				return;
			// A negative target becomes 0; the upper bound is not checked here, but SetPos clamps
			// each tween step.
			_targetMovePos = thePos >= 0 ? thePos : 0;
			_StartAnimation();
		}

		/// <summary>
		/// Sets the current scroll position.
		/// </summary>
		/// <param name="thePos">The new position.</param>
		public void SetPos(float thePos)
		{

			// Any direct set stops coasting, even when the position does not change.
			_kineticVelocity = 0;
			//no event
			if(thePos == mPos)
			{
				return;
			}

			mPos = thePos;
			// Clamps into the range, e.g. with range [0,100], SetPos(150) stores 100.
			mPos = Math.Min(mPos, mMaxPos);
			mPos = Math.Max(mPos, mMinPos); 
			UpdateValue();
			raiseScrollMovesEvent();
			
		}

		protected override void _OnDestroy()
		{
			base._OnDestroy();

			moved = null;
			finished = null;
		}

		protected void UpdateValue()
		{
			mValue = 0;
			if(mMaxPos != mMinPos)
			{
				// For example, min 20, max 120 and pos 70 give 0.5; an empty range keeps 0.
				mValue = (mPos - mMinPos) / (mMaxPos - mMinPos);
			}
			mValue = Math.Min(mValue, 1);
			mValue = Math.Max(mValue, 0);
			this.InvalidateView();
		}

		public override void HandleTouch(Touch touch)
		{
			switch(touch.type)
			{
			case TouchType.Begin:
				_touched = true;
				_moving = false;
				// A new touch stops any running SetPosSmooth tween.
				this._StopAnimation();
			break;
			case TouchType.Move:
			case TouchType.Hold:
				if (_touched)
				{
					// A drag starts only on the first Move, not on a Hold; the start point and
					// value are captured at that moment.
					if (!_moving && touch.type == TouchType.Move)
					{
						_oldValue = mValue;
						_startPos = touch.position;
						_moving = true;
					}
					if (_moving)
					{
						if (_ignoreMove)
						{
							SetValue(_oldValue);
						}
						else
						{
							Geom2d.Vector v = touch.position - _startPos;
							float value = CalculateValue(v);
							// The value moves opposite to the finger, e.g. south orientation,
							// ScrollLength 400, finger 100 px down gives 0.25, so the value
							// becomes old − 0.25.
							SetValue(-value + _oldValue);
						}
					}

				}
			break;
			case TouchType.End:
			{
				_moving = false;
				_touched = false;
				// While velocity remains, finished is left to OnFixedUpdate.
				if (_kineticVelocity == 0)
					raiseScrollFinishedEvent ();
			}
			break;
			}
		}
		
		/// <summary>
		/// Raises the scroll finished event.
		/// </summary>
		public void raiseScrollFinishedEvent()
		{
			if(finished != null)
			{
				finished(this);
			}
		}

		public void raiseScrollMovesEvent()
		{
			if(moved != null)
			{
				moved(this);
			}
		}

		/// <summary>
		/// Calculates the value.
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="thePos">The position.</param>
		private float CalculateValue(Geom2d.Vector thePos)
		{
			float res = 0;

			// A ScrollLength of zero or less yields 0; the north and west orientations also yield
			// 0.
			if (ScrollLength > 0)
			{
				switch(mOrientation)
				{
				    case ScrollAreaOrientation.east:
					        res = thePos.x / ScrollLength;
					        break;
				    case ScrollAreaOrientation.north:
					        break;
				    case ScrollAreaOrientation.west:
					        break;
				    case ScrollAreaOrientation.south:
					    res = thePos.y / ScrollLength;
					    break;
				}
			}
			return res;
		}
		
		/// <summary>
		/// /Sets the value.
		/// </summary>
		/// <param name="theValue">The value.</param>
		private void SetValue(float theValue)
		{
			mValue = theValue;

			if(DisableLimits)
			{
				// Overshoot is halved to give a rubber-band feel, e.g. −0.2 becomes −0.1 and 1.4
				// becomes 1.2.
				if(mValue < 0)
					mValue /= 2;
				else if(mValue > 1)
					mValue = 1 + (mValue - 1) / 2;
			}
			else
			{
				mValue = Math.Min(mValue, 1);
				mValue = Math.Max(mValue, 0);
			}

			// Rounds to whole pixels, e.g. range [0,100] and value 0.253 give 25; an overshooting
			// value, such as −0.1, gives a pos outside the range (−10).
			mPos = mMinPos + Convert.ToInt32((mMaxPos - mMinPos) * mValue);
			this.InvalidateView();
			raiseScrollMovesEvent();
		}
		
		/// <summary>
		/// Called by UI.
		/// </summary>
		/// <param name="delta">Delta.</param>
		public override void OnFixedUpdate(float delta)
		{
			base.OnFixedUpdate (delta);
			if (_touched)
			{
				if (_moving)
				{
					// Velocity is the value change per fixed tick while dragging; it drives
					// coasting after release.
					_kineticVelocity = mValue - _kineticValue;
					_kineticValue = mValue;
				}
			}
			else
			{
				if (mValue < 0)
				{
					// Moves up by 5000·delta/ScrollLength per tick, capped at 0, e.g. ScrollLength
					// 1000 and delta 0.02 give 0.1; with DisableLimits, SetValue halves a
					// still-negative result again.
					SetValue(Math.Min(0f, mValue + _returnSpeed * delta / ScrollLength));
					if ((mValue == 0) && (_kineticVelocity != 0))
					{
						_kineticVelocity = 0;
						raiseScrollFinishedEvent();
					}
				}
				else if (mValue > 1)
				{
					SetValue(Math.Max(1f, mValue - _returnSpeed * delta / ScrollLength));
					if ((mValue == 1) && (_kineticVelocity != 0))
					{
						_kineticVelocity = 0;
						raiseScrollFinishedEvent();
					}
				}
				else if (_kineticVelocity != 0)
				{
					// When DisableLimits is set, coasting past an end snaps to that end and stops;
					// otherwise SetValue clamps and the velocity keeps decaying.
					SetValue(mValue + _kineticVelocity);
					if (mValue < 0)
					{
						SetValue(0);
						_kineticVelocity = 0;
						raiseScrollFinishedEvent();
					}
					else if (mValue > 1)
					{
						SetValue(1);
						_kineticVelocity = 0;
						raiseScrollFinishedEvent();
					}
					else if (_kineticVelocity > 0)
					{
						// Velocity decays toward zero; crossing zero ends coasting and raises
						// finished.
						_kineticVelocity -= _kineticAcceleration;
						if (_kineticVelocity < 0)
						{
							_kineticVelocity = 0;
							raiseScrollFinishedEvent();
						}
					}
					else
					{
						_kineticVelocity += _kineticAcceleration;
						if (_kineticVelocity > 0)
						{
							_kineticVelocity = 0;
							raiseScrollFinishedEvent();
						}
					}
				}
			}
		}
		
		//---------------------------------------------
		/// <summary>
		/// Tween accessor class.
		/// </summary>
		public sealed class TweenAccessor : TweenEngine.TweenAccessor<ScrollAreaWidget>
		{
			public TweenAccessor() : base(){}
			
			public override int GetValues(ScrollAreaWidget target, int tweenTarget, float[] returnValues)
			{
				if(tweenTarget == 0)
				{
					// Only tween type 0 (mPos, a single value) is supported; other types report 0
					// values.
					returnValues[0] = target.mPos;
					return 1;
				}
				return 0;
			}
			
			public override void SetValues(ScrollAreaWidget target, int valueCode, float[] newValues)
			{
				if(valueCode == 0)
				{
					// Rounded to whole pixels before SetPos, which clamps the value and raises
					// moved.
					target.SetPos((int)Math.Round(newValues[0]));
				}
			}
		}
	}
}
