/*
 * Implements a vertical wheel picker of integer-indexed labels that the user drags by touch, with
 * flick deceleration, edge bounce and snapping to the nearest entry. Touches enter through
 * HandleTouch and are split into gesture start, continue and complete steps, all of which move
 * scrollPosition through ScrollTo. ScrollTo notifies the controller when the rounded index changes
 * and invalidates the view. OnUpdateView then refills the label pool around the current position,
 * and CreateGeometry lays those labels out shifted by the fractional part of the scroll.
 * Animations are lambdas queued on ContinuousInvoke and held in easeFunc; every StartEase method
 * first stops the previous one, so at most one is tracked.
 */
using Animations;
using Geom2d;
using Graphics;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gui
{
	[TypeName("wheel_picker")]
	public sealed class WheelPickerWidget : CanvasElementWidget, IStaticGeometrySource
	{
		[Bind("min_index")]
		private int minIndex = 0;
		private WheelPickerController controller = null;

		[Bind("label_height")]
		private float labelHeight = 64f;
		[Bind("label_font")]
		private String labelFont = "tahoma_bold_14_smooth";
		[Bind("normal_text_color")]
		private Color normalTextColor = Color.black;
		[Bind("normal_border_color")]
		private Color normalBorderColor = Color.black;
		[Bind("active_text_color")]
		private Color activeTextColor = Color.blue;
		[Bind("active_border_color")]
		private Color activeBorderColor = Color.blue;
		[Bind("max_index")]
		private int maxIndex = 255;
		private readonly List<FormattedText> labels = new List<FormattedText>(8);

		/// <summary>
		/// Index i rests at -labelHeight*i, so the position falls as the index rises; the in-range
		/// span runs from ComputeMinScrollPos (maxIndex) up to ComputeMaxScrollPos (minIndex).
		/// </summary>
		private float scrollPosition = 0f; // The negated label position.
		private float scrollVelocity = 0;
		private Func<Boolean> easeFunc = null;

		/// <summary>
		/// A type of None means no drag is in progress; otherwise this holds the previous touch of
		/// the drag, used to compute per-event deltas.
		/// </summary>
		private Touch storedTouch = Touch.None;

		public WheelPickerWidget()
		{
		}

		#region IStaticGeometrySource implementation

		void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer buffer, Matrix2D transform)
		{
			var contents = new List<ImageRect>();
			var totalHeight = this.labelHeight * this.labels.Count;
			// Centres the label block vertically, then shifts it by the scroll remainder within
			// one label, keeping its sign. Example: label height 64 and position -100 give
			// Repeat(100, 64) = 36, so the shift is -36. Whole-label steps are shown by
			// UpdateLabels changing the texts.
			var firstLabelY = (this.Height - totalHeight) / 2 + (Mathf.Sign(this.scrollPosition) * Mathf.Repeat(Mathf.Abs(this.scrollPosition), labelHeight));
			for (int i = 0; i != this.labels.Count; ++i)
			{
				var x = 0;
				var y = firstLabelY + (i * this.labelHeight);
				var width = this.Width;
				var height = this.labelHeight;

				labels[i].PushToSequence(contents, new Geom2d.Rect(x, y, width, height));
			}
			buffer.Add(contents, transform.ApplyTo(Geom2d.Vector.Zero), true);
			// Clipping to the widget rect cuts off the partly visible labels at the top and
			// bottom.
			buffer.Clip(transform.ApplyTo(this.LocalRect));
		}

		#endregion

		public void SetController(WheelPickerController controller)
		{
			this.controller = controller;
			Invalidate();
		}

		public void SetIndexRange(int min, int max)
		{
			this.minIndex = min;
			this.maxIndex = max;
			ValidateIndexRange();

			Invalidate();
		}

		public void EaseToIndex(int index)
		{
			StopEase();
			index = Mathf.Clamp(index, minIndex, maxIndex);
			StartEase_ScrollTo(-labelHeight * index, 0.8f);
		}

		public void JumpToIndex(int index)
		{
			StopEase();
			index = Mathf.Clamp(index, minIndex, maxIndex);
			ScrollTo(-labelHeight * index);
		}

		public int ComputeIndex()
		{
			// Rounds to the nearest entry and clamps it, so during an ease this reports the entry
			// currently passing, not the ease target.
			return ComputeIndexAt(scrollPosition, true, true);
		}

		#region Widget implementation

		protected override void _ConstructHierarchy()
		{
			this.WantTouches = true;
			base._ConstructHierarchy();
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			ValidateIndexRange();
			// Runs after ValidateIndexRange, so the widget starts exactly on the lower bound of an
			// ordered range.
			ScrollTo(-labelHeight * minIndex);
		}

		protected override void _OnDestroy()
		{
			base._OnDestroy();
			this.controller = null;
		}

		#endregion

		#region CanvasElementWidget implementation

		public override void OnUpdateView()
		{
			base.OnUpdateView();
			UpdateLabels();
		}

		public override void HandleTouch(Touch touch)
		{
			base.HandleTouch(touch);

			// With no drag stored, only a Begin touch starts one. Begin or Move continues the
			// drag, and any other type ends it.
			if (this.storedTouch.type == TouchType.None)
			{
				TryStartGesture(touch);
			}
			else if ((touch.type & (TouchType.Begin | TouchType.Move)) != 0)
			{
				ContinueGesture(touch);
			}
			else
			{
				CompleteGesture(touch);
			}
		}

		#endregion

		#region Implementation

		private void ValidateIndexRange()
		{
			if (this.minIndex > this.maxIndex)
			{
				var tmp = this.minIndex;
				this.minIndex = this.maxIndex;
				this.maxIndex = tmp;
			}
		}

		/// <summary>
		/// Maps a scroll position to an index, where index i sits at position -labelHeight*i. With
		/// offset, the position moves half a label away from zero so the switch happens halfway between entries.
		/// Example: height 64, position -100 becomes -132, and -ceil(-2.06) gives 2.
		/// </summary>
		private int ComputeIndexAt(float position, bool offset, bool clamp)
		{
			int result = 0;
			if (offset)
			{
				// The offset moves the position half a label away from zero, so the later
				// truncation rounds to the nearest entry.
				position += (position > 0) ? this.labelHeight / 2 : -this.labelHeight / 2;
			}

			if (position > 0)
			{
				// For positive positions the floor and the negation give zero or negative indexes.
				// Example: height 64 and position 100 become 132 with the offset, giving
				// -floor(2.06) = -2.
				result = -Mathf.FloorToInt(position / this.labelHeight);
			}
			else
			{
				result = -Mathf.CeilToInt(position / this.labelHeight);
			}

			if (clamp)
			{
				result = Mathf.Clamp(result, this.minIndex, this.maxIndex);
			}

			return result;
		}

		private float ComputeMaxScrollPos()
		{
			return -labelHeight * minIndex;
		}

		private float ComputeMinScrollPos()
		{
			return -labelHeight * maxIndex;
		}

		private float ComputeOverscroll()
		{
			return ComputeOverscroll(this.scrollPosition);
		}

		/// <summary>
		/// Returns how far the position lies past an end: positive past the minIndex end, negative
		/// past the maxIndex end, and zero inside the range. Example: height 64 with indexes 0..10
		/// makes the range -640..0, so 20 yields 20 and -700 yields -60. When maxIndex equals
		/// minIndex the result is always zero.
		/// </summary>
		private float ComputeOverscroll(float position)
		{
			var result = 0f;
			var overscrollTop = ComputeMinScrollPos();
			var overscrollBottom = ComputeMaxScrollPos();
			if (overscrollTop < overscrollBottom)
			{
				if (position > overscrollBottom)
				{
					result = position - overscrollBottom;
				}
				else if (position < overscrollTop)
				{
					result = position - overscrollTop;
				}
			}
			return result;
		}

		private void ScrollTo(float positon)
		{
			if (this.scrollPosition == positon)
			{
				return;
			}

			// Both indexes are rounded and clamped, so the controller is told only when the
			// selected entry actually changes, not on every pixel.
			var oldIndex = ComputeIndexAt(this.scrollPosition, true, true);
			var newIndex = ComputeIndexAt(positon, true, true);
			this.scrollPosition = positon;

			if (oldIndex != newIndex && this.controller != null)
			{
				this.controller.HandleIndexChange(this, newIndex);
			}

			InvalidateView();
		}

		private void ScrollBy(float delta)
		{
			ScrollTo(this.scrollPosition + delta);
		}

		private void StartEase_ScrollTo(float target, float duration)
		{
			StopEase();

			var origin = this.scrollPosition;
			var delta = target - origin;
			var time = 0f;

			this.easeFunc = ContinuousInvoke.Enqueue(() => {
				time += Time.smoothDeltaTime;
				var t = Mathf.Clamp01(time / duration);
				// Quartic ease-out: v reaches 1 at t = 1, so the last step lands exactly on the
				// target. The lambda returns true while time remains.
				var v = 1 - Mathf.Pow((t - 1), 4);

				ScrollTo(origin + (delta * v));
				return (time < duration);
			});
		}

		private void StartEase_Align()
		{
			// Snaps to the nearest clamped entry, which also pulls an overscrolled wheel back
			// inside the range.
			var target = -labelHeight * ComputeIndexAt(this.scrollPosition, true, true);
			if (this.scrollPosition != target)
			{
				StartEase_ScrollTo(target, 0.4f);
			}
		}

		private void StartEase_Decelerate(float velocity, float duration)
		{
			StopEase();

			var time = 0f;

			this.easeFunc = ContinuousInvoke.Enqueue(() => {
				time += Time.smoothDeltaTime;
				var t = Mathf.Clamp01(time / duration);
				// The factor 1 - t^0.25 drops quickly at first and then tails off, so the fling
				// slows fast and creeps to a stop.
				var v = 1 - Mathf.Pow(t, 0.25f);

				ScrollBy(velocity * Time.smoothDeltaTime * v);

				var overscroll = ComputeOverscroll();
				// On hitting an end, the wheel is pulled back inside and handed to an edge bounce
				// that gets half the remaining time. A fling that finishes inside the range aligns
				// to an entry instead.
				if (overscroll != 0f)
				{
					ScrollBy(-overscroll);
					StartEase_EdgeBounce(overscroll, (duration - time) * 0.5f);
					return false;
				}

				if (time < duration)
				{
					return true;
				}

				StartEase_Align();
				return false;
			});
		}

		private void StartEase_EdgeBounce(float distance, float duration)
		{
			StopEase();

			var origin = this.scrollPosition;
			var time = 0f;

			this.easeFunc = ContinuousInvoke.Enqueue(() => {
				time += Time.smoothDeltaTime;
				var t = Mathf.Clamp01(time / duration);
				// This parabola is 0 at t = 0 and t = 1 and peaks at 1 when t = 0.5; at t = 0.25
				// it is 0.75. The wheel therefore swings out by the given distance and returns to
				// origin.
				var v = 1 - Mathf.Pow((2 * t) - 1, 2);

				ScrollTo(origin + (distance * v));
				return (time < duration);
			});
		}

		private void StopEase()
		{
			if (this.easeFunc != null)
			{
				ContinuousInvoke.Dequeue(this.easeFunc);
				this.easeFunc = null;
			}
		}

		private void UpdateLabels()
		{
			// Compute number of required labels.
			var labelCount = 0;
			// Equally enough labels to fill up all space plus two partly hidden, one on each side.
			if (this.labelHeight > 0)
			{
				// Example: height 200 and label height 64 give ceil(3.125) + 2 = 6, which the next
				// step makes 7.
				labelCount = Mathf.CeilToInt(this.Height / this.labelHeight) + 2;
			}

			// Make sure we have odd numer of labels (there's always one in the center).
			if ((labelCount % 2) == 0)
			{
				++labelCount;
			}

			// Create or remove labels.
			if (this.labels.Count < labelCount)
			{
				var toBeCreated = labelCount - this.labels.Count;
				for (int i = 0; i != toBeCreated; ++i)
				{
					// Create new label instances.
					var text = new FormattedText();
					text.VAlign = VertAlign.Middle;
					text.HAlign = HorzAlign.Center;
					text.DefaultFont = ResourceManager.Singleton.GetFont(this.labelFont);

					this.labels.Add(text);
				}
			}
			else if (this.labels.Count > labelCount)
			{
				var toBeRemoved = this.labels.Count - labelCount;
				for (int i = 0; i != toBeRemoved; ++i)
				{
					// Remove existing labels. Note: we must purge pending invalidation!
					var index = this.labels.Count - 1;
					this.labels[index].Clear();
					this.labels.RemoveAt(index);
				}
			}

			// Update label text.
			var centralIndex = ComputeIndexAt(this.scrollPosition, true, false);
			// The central index is rounded but left unclamped, so it can match only an in-range
			// label. The first label sits half the pool below the truncated index, matching the
			// shift applied in CreateGeometry. Labels outside minIndex..maxIndex get empty text.
			var firstIndex = ComputeIndexAt(this.scrollPosition, false, false) - (labelCount / 2);
			for (int i = 0; i != labelCount; ++i)
			{
				var index = firstIndex + i;
				var label = this.labels[i];

				var t = "";
				if (index >= this.minIndex && index <= this.maxIndex)
				{
					if (this.controller != null)
					{
						t = this.controller.MakeIndexLabel(this, index);
					}
					else
					{
						t = index.ToString();
					}
				}
				label.SetText(t);

				// As a stylistic layer add different color for the selected label.
				var textColor = this.normalTextColor;
				var borderColor = this.normalBorderColor;
				if (index == centralIndex)
				{
					textColor = this.activeTextColor;
					borderColor = this.activeBorderColor;
				}
				label.DefaultColor = textColor;
				label.DefaultBorderColor = borderColor;
			}


		}

		private void TryStartGesture(Touch touch)
		{
			StopEase();

			if (touch.type == TouchType.Begin)
			{
				this.scrollVelocity = 0;
				this.storedTouch = touch;
			}
		}

		private void ContinueGesture(Touch touch)
		{
			var overscroll = ComputeOverscroll();
			var delta = 0f;
			delta += touch.position.y - this.storedTouch.position.y;

			if (touch.type == TouchType.Move)
			{
				if (delta == 0f)
				{
					// A Move with no travel keeps scrolling at half the smoothed velocity, so a
					// momentary pause does not stop the wheel dead.
					delta = this.scrollVelocity * Time.smoothDeltaTime / 2;
				}
			}

			// A delta with the same sign as the overscroll drags further past an end, so it is
			// halved to give a rubber-band feel.
			if (delta * overscroll > 0)
			{
				// Dampen the value.
				delta /= 2;
			}
			ScrollBy(delta);

			if (touch.type == TouchType.Move)
			{
				// Averaging with the previous value smooths the velocity. Example: old 100 and
				// delta 4 over 0.02 s give (100 + 200) / 2 = 150. A Begin touch resets it to zero.
				scrollVelocity += delta / Time.smoothDeltaTime;
				scrollVelocity /= 2;
			}
			else
			{
				scrollVelocity = 0;
			}

			this.storedTouch = touch;
		}

		private void CompleteGesture(Touch touch)
		{
			var overscroll = ComputeOverscroll();
			// Priority on release: an overscrolled wheel eases back into range over 0.2 s, then a
			// moving wheel flings for 0.8 s, and otherwise the wheel aligns to the nearest entry.
			if (overscroll != 0)
			{
				StartEase_ScrollTo(this.scrollPosition - overscroll, 0.2f);
			}
			else if (this.scrollVelocity != 0)
			{
				StartEase_Decelerate(this.scrollVelocity, 0.8f);
			}
			else
			{
				StartEase_Align();
			}

			this.scrollVelocity = 0;
			this.storedTouch = Touch.None;
		}

		#endregion
	}

}
