using System;
using Geom2d;
using Time = UnityEngine.Time;
using Mathf = UnityEngine.Mathf;

namespace Gui
{
	/// <summary>
	/// Обеспечивает возможность скроллить содержимое
	/// </summary>
	[TypeName("ScrollView")]
	public class ScrollView : CanvasWidget
	{
		public event Action<ScrollView> moved;

		[Bind("scroll_x")]
		private bool		enableAbscissaScroll = true;
		[Bind("scroll_y")]
		private bool		enableOrdinateScroll = true;
		[Bind("content_limit")]
		public bool			scrollLimitByContent = true;

		private Vector		scrollLimit = Vector.Zero;
		private Vector		scrollPos = Vector.Zero;

		/// <summary>
		/// TouchType.None here means no drag is in progress.
		/// </summary>
		private Touch		storedTouch = Touch.None;
		private Vector		touchVelocity = Vector.Zero;

		/// <summary>
		/// Per-frame step of the running animation; it returns false to end. Only one animation
		/// runs at a time.
		/// </summary>
		private Func<bool>	easeFunc;

		public ScrollView()
		{
			Clip = true;
		}

		Touch LocalToScreen (Touch touch)
		{
			touch.position = LocalToScreen(touch.position);
			return touch;
		}

		protected override void _ConstructHierarchy()
		{
			WantTouches = true;
			base._ConstructHierarchy();
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			ResizeCanvas();
		}

		public override void OnLateUpdate()
		{
			base.OnLateUpdate();
			ClearTransform();
			// The transform is rebuilt each frame from scrollPos, so children move by the current
			// offset.
			ApplyTransform(Animations.Matrix2D.Translate(scrollPos));
		}

		/// <summary>
		/// Returns how far a position lies past the limits: positive beyond 0, negative beyond
		/// scrollLimit, zero inside. scrollLimit is 0 or negative.
		/// </summary>
		Vector ComputeOverscroll(Vector scrollPos)
		{
			Vector contentOverflow = Vector.Zero;
			if(scrollPos.x > 0)
				contentOverflow.x = scrollPos.x;
			else if(scrollPos.x < scrollLimit.x)
				contentOverflow.x = scrollPos.x - scrollLimit.x;
			if(scrollPos.y > 0)
				contentOverflow.y = scrollPos.y;
			else if(scrollPos.y < scrollLimit.y)
				contentOverflow.y = scrollPos.y - scrollLimit.y;
			return contentOverflow;
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();
			ResizeCanvas();
		}

		public override void OnChildAdded(Widget child)
		{
			base.OnChildAdded(child);
			ResizeCanvas();
		}

		public override void OnChildRemoved(Widget child)
		{
			base.OnChildRemoved(child);
			ResizeCanvas();
		}

		void ResizeCanvas()
		{
			if(!scrollLimitByContent)
				return;
			Rect localSpaceBounds = LocalRect;
			for(var w = FirstChild; w != null; w = w.Next)
			{
				var child = w.Value;
				localSpaceBounds.Union(child.Rect);
			}
			// A negative limit means the content is larger than the view, e.g. a 300 high view
			// with 800 of content gives a y limit of -500.
			scrollLimit = (Vector)LocalRect.Size - (Vector)localSpaceBounds.Size;
		}

		static Vector RoundToEven(Vector position)
		{
			// Snaps to even pixels, e.g. 3 becomes 4 and -5 becomes -4 (Mathf.Round rounds halves
			// to even).
			position.x = Mathf.Round(position.x / 2) * 2;
			position.y = Mathf.Round(position.y / 2) * 2;
			return position;
		}

		Vector MakeDiscrete(Vector vec)
		{
			Vector result = vec;
			if(ScrollDiscreteStep != 0)
			{
				result = vec;
				int   steps = 0;
				float delta = 0;
				// Only one axis is snapped, x if it is enabled, else y; the other axis of the
				// result keeps its value.
				if(enableAbscissaScroll)
				{
					steps = (int)(vec.x / ScrollDiscreteStep);
					delta = vec.x % ScrollDiscreteStep;
				}
				else if(enableOrdinateScroll)
				{
					steps = (int)(vec.y / ScrollDiscreteStep);
					delta = vec.y % ScrollDiscreteStep;
				}
				// Rounds to the nearest step, e.g. step 100 and x=-260 gives -2 steps with -60
				// left over, so -3 steps, which is -300.
				if(Math.Abs(delta) > ScrollDiscreteStep / 2)
					steps += Math.Sign(delta);
				if(enableAbscissaScroll)
					result.x = steps * ScrollDiscreteStep;
				else if(enableOrdinateScroll)
					result.y = steps * ScrollDiscreteStep;
			}
			return result;
		}

		void StartEase_ScrollBy(Vector delta, float duration)
		{
			StopEase();
			Vector origin = scrollPos;
			float  time = 0;
			easeFunc = ContinuousInvoke.Enqueue(() =>
			{
				//	цикл будет крутиться, пока...
				time += Time.smoothDeltaTime;
				float t = Mathf.Clamp01(time / duration);
				// Quartic ease-out from origin to origin+delta; at t=1 it lands exactly on the
				// target.
				ScrollPos = origin + delta * (1 - Mathf.Pow(t - 1, 4));
				return time < duration;
			});
		}

		void StartEase_Decelerate(Vector velocity, float duration)
		{
			StopEase();
			float time = 0;
			easeFunc = ContinuousInvoke.Enqueue(() =>
			{
				time += Time.smoothDeltaTime;
				float t = Mathf.Clamp01(time / duration);
				// Speed falls off with the fourth root of elapsed time, reaching zero at the end
				// of duration.
				ScrollPos += velocity * (1 - Mathf.Pow(t, 0.25f)) * Time.smoothDeltaTime;
				Vector toBelay = ComputeOverscroll(ScrollPos);
				if(toBelay != Vector.Empty)
				{	//	столкнулись с границей контента. остановка текущего функтора
					ScrollPos -= toBelay;
					// Hitting an edge puts the position back inside and bounces out and back by
					// the overshoot over half the remaining time.
					StartEase_EdgeBounce(toBelay, (duration - time) / 2);
					return false;
				}
				if(time >= duration)
				{
					// Once coasting ends, the position snaps to the nearest discrete step if one
					// is set.
					Vector discrete = MakeDiscrete(ScrollPos);
					if(ScrollPos != discrete)
						StartEase_ScrollBy(discrete - ScrollPos, duration / 2);
					return false;
				}
				return true;
			});
		}

		void StartEase_EdgeBounce(Vector velocity, float duration)
		{
			StopEase();
			Vector origin = ScrollPos;
			float  time = 0;
			easeFunc = ContinuousInvoke.Enqueue(() =>
			{
				time += Time.smoothDeltaTime;
				float t = Mathf.Clamp01(time / duration);
				// A parabola that is 0 at t=0 and t=1 and 1 at t=0.5, so the content goes out by
				// velocity and returns to origin.
				float f = 1 - Mathf.Pow(2 * t - 1, 2);
				ScrollPos = origin + velocity * f;
				return time < duration;
			});
		}

		void StopEase()
		{
			if(easeFunc != null)
			{
				ContinuousInvoke.Dequeue(easeFunc);
				easeFunc = null;
			}
		}

		void TryStartGesture(Touch touch)
		{
			//	утунели пальцы. инициируем перетаскивание
			if(touch.type == TouchType.Begin && touch.extent == 0)
			{
				StopEase();
				touchVelocity = Vector.Zero;
				storedTouch = touch;
			}
		}

		void ContinueGesture(Touch touch)
		{
			Vector overscroll = ComputeOverscroll(scrollPos);
			Vector contentDeltaGesture = Vector.Zero;
			if(enableAbscissaScroll)
				contentDeltaGesture.x += touch.position.x - storedTouch.position.x;
			if(enableOrdinateScroll)
				contentDeltaGesture.y += touch.position.y - storedTouch.position.y;
			// Dragging further into an overscroll moves at half speed.
			if(Vector.Scalar(contentDeltaGesture, overscroll) > 0)
				contentDeltaGesture /= 2;
			Vector prevScrollPos = scrollPos;
			ScrollPos = scrollPos + contentDeltaGesture;
			if(touch.type == TouchType.Hold)
				touchVelocity = Vector.Zero;
			else if(!Vector.Approximately(contentDeltaGesture, Vector.Zero))
				touchVelocity = (touchVelocity + contentDeltaGesture / Time.smoothDeltaTime) / 2;
			if(scrollPos != prevScrollPos)
				storedTouch = touch;
		}

		void BreakGesture(Touch touch)
		{
			StopEase();
			storedTouch = touch;
		}

		void CompleteGesture(Touch touch)
		{
			Vector overscroll = ComputeOverscroll(scrollPos);
			Vector telocity = touchVelocity * 0.8f;
			// Past an edge and not moving back inward, the view snaps back in 0.2 s; otherwise it
			// coasts.
			if((overscroll != Vector.Empty) && (Vector.Scalar(telocity, overscroll) >= 0))
				StartEase_ScrollBy(-overscroll, 0.2f);
			else
				StartEase_Decelerate(touchVelocity, 0.8f);
			touchVelocity = Vector.Zero;
			storedTouch = Touch.None;
		}

		/// <summary>
		/// Handle touch message .
		///	(инициировать перетаскивание)
		/// </summary>
		/// <param name="touch">Touch object.</param>
		public override void HandleTouch(Touch touch)
		{
			base.HandleTouch(touch);
			// Touch positions are turned into screen space so drag deltas do not depend on the
			// scroll translation.
			touch = LocalToScreen(touch);
			if(storedTouch.type == TouchType.None)
				TryStartGesture(touch);
			else if((touch.type & (TouchType.Hold | TouchType.Move)) != TouchType.None)
				ContinueGesture(touch);
			else
				CompleteGesture(touch);
		}

		/// <summary>
		///	получить/задать текущую позицию
		/// </summary>
		public Vector ScrollPos
		{
			get { return GetScrollPos(); }
			set { SetScrollPos(value); }
		}

		/// <summary>
		/// Получить текущую позицию
		/// </summary>
		public Vector GetScrollPos()
		{
			return scrollPos;
		}

		/// <summary>
		/// Шаг дискретизации позиции во время ухода в границы.
		/// </summary>
		public float ScrollDiscreteStep { get; set; }

		/// <summary>
		/// задать позицию
		/// </summary>
		/// <param name="pos">пиксели</param>
		public void SetScrollPos(Vector pos)
		{
			SetScrollPos(pos, true);
		}

		/// <summary>
		/// задать позицию
		/// </summary>
		/// <param name="pos">позиция</param>
		/// <param name="raiseEvent">триггерить ли событие</param>
		public void SetScrollPos(Vector pos, bool raiseEvent)
		{
			//	дошло до создания?
			if(scrollPos == pos || GetAge() != Age.Constructed)
				return;
			//	в ИПхоне, например, рисуется слишком сильно сжатый текст, выступив даже за границы стенсила,
			//	когда скроллы имеют нечетные координаты. Подопытный кроль - chat, список сообщений, сдвиги на 1.5 пикселя
			scrollPos = RoundToEven(pos);
			if(raiseEvent)
				raiseScrollBarEvent();
		}

		/// <summary>
		/// Raises the  scroll bar event.
		/// </summary>
		public void raiseScrollBarEvent()
		{
			if(moved != null)
				moved(this);
		}
		
		/// <summary>
		/// задать диапазон прокрутки
		/// </summary>
		/// <param name="limit">предел по <see cref="GetScrollRange"/>.x=right и <see cref="GetScrollRange"/>.y=bottom</param>
		public void SetScrollRange(Vector limit)
		{
			scrollLimit = limit;
		}

		/// <summary>
		/// Вернуть предел прокрутки
		/// </summary>
		/// <returns>The scroll range.</returns>
		public Vector GetScrollRange()
		{
			return scrollLimit;
		}

		/// <summary>
		/// получить прокрутку в нормализованном диапозоне
		/// </summary>
		/// <returns>x, y - координаты левого верхнего угла видимой области</returns>
		public Vector GetScrollValue()
		{
			// Divides by the limit; a zero limit on an axis gives 0 for that axis.
			float hor = scrollLimit.x != 0 ? scrollPos.x / scrollLimit.x : 0;
			float ver = scrollLimit.y != 0 ? scrollPos.y / scrollLimit.y : 0;
			return new Vector(hor, ver);
		}

		/// <summary>
		/// управление возможностью прокрутки
		/// </summary>
		public void EnableScrollAxis(bool x, bool y)
		{
			enableAbscissaScroll = x;
			enableOrdinateScroll = y;
		}

	}
}
