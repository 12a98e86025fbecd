/*
 * Lets the user pan, pinch and fling a map inside the widget, and eases it to requested views.
 * State is kept as localMapRect, the rect the map occupies in local space. SetMapRect derives the
 * transform from innerMapRect to that rect, which ITransformSource applies, and raises
 * ZoomChanged. Touch handling and the eases share localMapRect, velocity, isValidGesture and
 * activeEaseId, and each proposed rect passes through the size constraint and then the position
 * constraint.
 */
using System;
using Animations;
using Logic;
using UnityEngine;
using Geom2d;

namespace Gui.Map {
	public sealed class NavigationWidget : AnchorWidget, ITransformSource {
		private Geom2d.Rect innerMapRect = Geom2d.Rect.Empty;
		/// <summary>Rect in local coordinates.</summary>
		private Geom2d.Rect localMapRect = Geom2d.Rect.Empty;
		private float scalePaddingFactor = 0.2f;
		/// <summary>
		/// Maps innerMapRect, the map's own rect, onto localMapRect.
		/// </summary>
		private Matrix2D transform = Matrix2D.identity;
		private bool isValidGesture;
		private Touch prevTouch = Touch.None;
		private Geom2d.Vector velocity = Geom2d.Vector.Zero;
		private uint activeEaseId;
		public event Action<float> ZoomChanged;

		protected override void _ConstructHierarchy() {
			AutoSize = WidgetAutoSize.Fill;
			WantTouches = true;
			base._ConstructHierarchy();
		}
		public NavigationWidget() : base() { }

		void ITransformSource.ApplyTransform(ref Matrix2D userTransform) {
			userTransform.MultBy(ref transform);
		}

		/// <summary>
		/// A value of 2 means the map is drawn at twice its own height.
		/// </summary>
		public float Zoom { get { return localMapRect.Height / innerMapRect.Height; } }

		/// <summary>
		/// t² / (t² + (1 - t)²): t = 0.25 gives 0.1, and t = 0.5 gives 0.5.
		/// </summary>
		private static float EaseInOut(float t) {
			t = Mathf.Clamp01(t);
			return Mathf.Pow(t, 2) / (Mathf.Pow(t, 2) + Mathf.Pow(1.0f - t, 2));
		}
		private void SetMapRect(Geom2d.Rect rect) {
			localMapRect = rect;
			transform = Matrix2D.MapRectToRect(innerMapRect, localMapRect);
			RaiseZoomChangedEvent();
		}

		public void Initialize(Geom2d.Rect mapRect) {
			innerMapRect = mapRect;
			localMapRect = mapRect;
		}
		/// <summary>
		/// Clamps the height, scaling about pivot, between the size that covers the widget in both
		/// axes and the map's own height. With pad the minimum is raised by scalePaddingFactor,
		/// otherwise the maximum is, so a pinch can overshoot that the padded check on release
		/// eases back.
		/// </summary>
		private Geom2d.Rect ConstrainMapRectSize(Geom2d.Rect mapRect, Geom2d.Vector pivot, bool pad) {
			Geom2d.Rect iner = LocalRect;
			float paddedMin = Mathf.Max(iner.Height, iner.Width / mapRect.AspectRatio());
			float outerMax = innerMapRect.Height;
			if(pad)
				paddedMin += paddedMin * scalePaddingFactor;
			else
				outerMax += outerMax * scalePaddingFactor;
			float mapHeight = mapRect.Height;
			// Mathf.Clamp ensures that coefficient does not set mapHeight outside of [paddedMin, outerMax]
			float coeff = Mathf.Clamp(mapHeight, paddedMin, outerMax) / mapHeight;
			return Geom2d.Rect.Scale(mapRect, coeff, pivot);
		}
		/// <summary>
		/// The centre may stray from the widget centre by half the excess size per axis, so a map
		/// smaller than the widget stays centred. For example, width 1000 in a 600 widget allows
		/// ±200, and an offset of 250 moves the rect by -50.
		/// </summary>
		private Geom2d.Rect ConstrainMapRectPos(Geom2d.Rect mapRect) {
			Geom2d.Rect inner = LocalRect;
			Geom2d.RectIndent indent = Geom2d.RectIndent.Empty;
			indent.left = indent.right = Mathf.Max(0, mapRect.Width - inner.Width) / 2;
			indent.top = indent.bottom = Mathf.Max(0, mapRect.Height - inner.Height) / 2;
			Geom2d.Vector off = mapRect.Center - inner.Center;
			return Geom2d.Rect.Translate(mapRect, Mathf.Clamp(off.x, -indent.left, indent.right) - off.x, Mathf.Clamp(off.y, -indent.top, indent.bottom) - off.y);
		}
		private Geom2d.Rect ConstrainMapRect(Geom2d.Rect mapRect, Geom2d.Vector pivot, bool pad) {
			mapRect = ConstrainMapRectSize(mapRect, pivot, pad);
			mapRect = ConstrainMapRectPos(mapRect);
			return mapRect;
		}
		/// <summary>
		/// Puts viewPos at the widget centre and scales the height to innerMapRect.Height *
		/// LocalRect.Height / viewHeight. For example, 2000 * 500 / 1000 gives height 1000 and zoom
		/// 0.5, before the constraints apply.
		/// </summary>
		private Geom2d.Rect ComputeMapRect(Geom2d.Vector viewPos, float viewHeight) {
			Geom2d.Rect newMapRect = localMapRect;
			newMapRect = Geom2d.Rect.Translate(newMapRect, LocalRect.Center - viewPos);
			newMapRect = Geom2d.Rect.Scale(newMapRect, (innerMapRect.Height / localMapRect.Height) * (LocalRect.Height / viewHeight), LocalRect.Center);
			newMapRect = ConstrainMapRectSize(newMapRect, LocalRect.Center, true);
			newMapRect = ConstrainMapRectPos(newMapRect);
			return newMapRect;
		}
		public Geom2d.Rect GetCurrentMapRect() {
			return localMapRect;
		}
		/// <summary>
		/// Each ease bumps activeEaseId, so an older ease stops at its next step. An ease also
		/// stops at the end of its duration or when a gesture begins. The callback clears the id
		/// only if no newer ease took over.
		/// </summary>
		private void StartMapRectEase(Geom2d.Rect target, float duration, Action callback) {
			uint easeId = ++activeEaseId;
			float time = 0;
			Geom2d.Rect source = localMapRect;
			Func<bool> continuation = () => {
				time += Time.deltaTime;
				SetMapRect(Geom2d.Rect.Lerp(source, target, EaseInOut(time / duration)));
				return time < duration && easeId == activeEaseId && !isValidGesture;
			};
			callback += () => {
				if(easeId == activeEaseId)
					activeEaseId = 0;
			};
			ContinuousInvoke.Enqueue(continuation, callback);
		}
		private void StartDecelerationEase(Geom2d.Vector velocity, float duration, Action callback) {
			uint easeId = ++activeEaseId % ushort.MaxValue;
			float time = 0;
			Func<bool> continuation = () => {
				time += Time.deltaTime;
				float t = Mathf.Clamp01(time / duration);
				// Speed falls by (1 - t^0.25): it is half at t = 0.0625 and zero at the end.
				Geom2d.Vector trans = velocity * Time.deltaTime * (1.0f - Mathf.Pow(t, 0.25f));
				SetMapRect(ConstrainMapRectPos(Geom2d.Rect.Translate(localMapRect, trans)));
				return time < duration && activeEaseId == easeId && !isValidGesture;
			};
			callback += () => {
				if(easeId == activeEaseId)
					activeEaseId = 0;
			};
			ContinuousInvoke.Enqueue(continuation, callback);
		}
		public void LookAt(Geom2d.Vector position, float viewHeight) {
			SetMapRect(ComputeMapRect(position, viewHeight));
		}
		/// <summary>
		/// Touches stay off until the callback runs at the end of the ease.
		/// </summary>
		public void EaseLookAt(Geom2d.Vector position, float viewHeight, float duration, Action callback) {
			WantTouches = false;
			callback += () => WantTouches = true;
			StartMapRectEase(ComputeMapRect(position, viewHeight), duration, callback);
		}
		public override void HandleTouch(Touch touch) {
			base.HandleTouch(touch);
			// Begin cancels running eases through isValidGesture. On End, a rect already within
			// the padded limits is flung with the tracked velocity; otherwise it eases back into
			// them.
			if(touch.type == TouchType.Begin) {
				isValidGesture = true;
			} else if(touch.type == TouchType.End) {
				Geom2d.Rect mapRect = ConstrainMapRect(localMapRect, touch.position, true);
				if(Geom2d.Rect.Approximately(localMapRect, mapRect)) {
					if(velocity != Geom2d.Vector.Zero)
						StartDecelerationEase(velocity, 0.8f, null);
				} else {
					StartMapRectEase(mapRect, 0.4f, null);
				}
				velocity = Geom2d.Vector.Zero;
				isValidGesture = false;
			} else if(isValidGesture && (touch.type & (TouchType.Move | TouchType.Hold)) != 0 && (prevTouch.type & (TouchType.Move | TouchType.Hold)) != 0) {
				Geom2d.Rect mapRect = localMapRect;
				Geom2d.Vector pivot = touch.position;
				float coeff = 1.0f;
				// Pinch uses the ratio of extents and is skipped if either is zero: 120 after 100
				// scales by 1.2 about the touch.
				if(prevTouch.extent != touch.extent && prevTouch.extent * touch.extent != 0)
					coeff = touch.extent / prevTouch.extent;
				mapRect = Geom2d.Rect.Scale(localMapRect, coeff, pivot);
				mapRect = ConstrainMapRectSize(mapRect, pivot, false);
				mapRect = ConstrainMapRectPos(mapRect);

				Geom2d.Vector offset = touch.position - prevTouch.position;
				mapRect = Geom2d.Rect.Translate(mapRect, offset);
				mapRect = ConstrainMapRectPos(mapRect);
				SetMapRect(mapRect);

				if(touch.type == TouchType.Hold)
					velocity = Geom2d.Vector.Zero;
				else if(!Geom2d.Vector.Approximately(offset, Geom2d.Vector.Zero)) {
					// Averages the previous estimate with this frame's offset per second.
					velocity = (velocity + offset / Time.deltaTime) / 2;
				}
			}
			prevTouch = touch;
		}

		public void RaiseZoomChangedEvent() {
			if(ZoomChanged != null)
				ZoomChanged(Zoom);
		}
	}
}
