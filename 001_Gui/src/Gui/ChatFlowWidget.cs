/*
 * Draws one chat line at a time and slides each new line in over the previous one. The two
 * FormattedText objects are swapped on every push, so the old line stays drawable while the new
 * one animates. Static geometry places the previous text one widget height from the current text.
 * Dynamic geometry shifts both by an amount driven by displacementFactor and clips them to the
 * widget rect. Enqueue queues one chain per message: slide the line in, hold it, then dequeue and
 * start the next chain. Only the chain at the head of actionQueue runs, and slide and hold times
 * shrink as the queue grows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Animations;
using Geom2d;
using Rect = Geom2d.Rect;

namespace Gui {
	[TypeName("ChatFlow")]
	public sealed class ChatFlowWidget : CanvasElementWidget, IStaticGeometrySource, IDynamicGeometrySource {
		private static readonly string FONT = "tahoma_regular_14_smooth";
		private static readonly Color COLOR = Color.white;

		/// <summary>
		/// At 1 the new line is fully offset and the old one fills the widget; at 0 the new line is
		/// settled and the old one is no longer drawn.
		/// </summary>
		private float displacementFactor = 0f;
		private readonly Queue<Action> actionQueue = new Queue<Action>();
		private FormattedText previousText = new FormattedText();
		private FormattedText currentText = new FormattedText();


		void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer buffer, Matrix2D transform) {
			var imageRects = new List<Graphics.ImageRect>();
			Rect localRect = LocalRect;

			currentText.PushToSequence(imageRects, localRect);
			if(displacementFactor > 0f) {
				Rect r = localRect;
				r.Offset(0, -Height);
				previousText.PushToSequence(imageRects, r);
			}

			buffer.Add(imageRects, Vector.Zero, true);
		}


		void IDynamicGeometrySource.UpdateGeometry(IDynamicGeometryBuffer buffer, Matrix2D transform) {
			Rect localRect = transform.ApplyTo(LocalRect);

			if(displacementFactor > 0f) {
				Rect startR = LocalRect;
				Rect finR = LocalRect;
				// At factor 1 the transform moves content by one height, which brings the previous
				// text, drawn one height the other way, into the widget rect.
				finR.Offset(Vector.Ordinate * LocalRect.Height);

				var r = Rect.Lerp(startR, finR, Mathf.SmoothStep(0f, 1f, displacementFactor));
				transform = transform.Mult(Matrix2D.MapRectToRect(startR, r));
			}

			buffer.SetTransform(transform);
			// The clip uses the rect before the slide is applied, so text moved outside the widget
			// is cut off.
			buffer.SetClipRect(localRect);
		}


		private static void InitializeTextFormat(FormattedText formattedText) {
			formattedText.VAlign = Graphics.VertAlign.Top;
			formattedText.HAlign = Graphics.HorzAlign.Left;
			formattedText.DefaultFont = ResourceManager.Singleton.GetFont(FONT);
			formattedText.DefaultColor = COLOR;
			formattedText.WordWrap = false;
			formattedText.SetText(string.Empty);
			formattedText.IgnoreFormat = true;
		}


		private void SwapText() {
			FormattedText t = previousText;
			previousText = currentText;
			currentText = t;
		}


		private static string AppendEllipsis(string text) {
			return text + "...";
		}
		
		
		private static string TrimToLine(string text) {
			// The lazy match stops before the first newline, "<br>" or the end, so "a<br>b" yields
			// "a".
			var m = Regex.Match(text, @"^.*?(?=(\n|<br>|$))", RegexOptions.Singleline);
			return m.Value;
		}


		private static string TryToEliminateTags(string text) {
			return Regex.Replace(text, @"<.+?>", string.Empty);
		}


		private void PushText(string text) {
			SwapText();

			var truncText = TryToEliminateTags(TrimToLine(text));
			// Any change in length, from a cut line or a removed tag, adds "...", so "<b>hi</b>"
			// shows "hi...".
			if(truncText.Length == text.Length) {
				currentText.SetText(truncText);
			} else {
				currentText.SetText(AppendEllipsis(truncText));
			}

			float textWidth = currentText.GetTextSize().Width;
			// Drops one character at a time until the text with its ellipsis fits; if nothing
			// fits, only "..." remains.
			while(textWidth > Width && truncText.Length > 0) {
				truncText = truncText.Substring(0, truncText.Length - 1);
				currentText.SetText(AppendEllipsis(truncText));
				textWidth = currentText.GetTextSize().Width;
			}
		}


		protected override void _OnConstructed() {
			base._OnConstructed();

			InitializeTextFormat(previousText);
			InitializeTextFormat(currentText);
		}


		public void Enqueue(string message) {
			var action = ActionStack.empty;

			ActionStack.Push(ref action, () => {
				// Removes this message's entry, which stayed at the head of the queue while its
				// steps ran.
				actionQueue.Dequeue();
				if(actionQueue.Count > 0) {
					actionQueue.Peek()();
				} else {
					Invalidate();
				}
			});
			ActionStack.Push(ref action, (Action tail) => {

				// Hold time is 2 s divided by the queue length, including this entry: with four
				// entries queued, 0.5 s.
				float t_ = 2f / Mathf.Max(1, actionQueue.Count);
				float t = 0f;

				Func<bool> func = () => {
					t += Time.deltaTime;

					return t < t_;
				};

				ContinuousInvoke.Enqueue(func, tail);

				Invalidate();
			});
			ActionStack.Push(ref action, (Action tail) => {
				PushText(message);


				// Slide time is (1/count)^0.3: 1 s for a single entry, about 0.54 s for eight.
				float t_ = Mathf.Pow(1f / Mathf.Max(1, actionQueue.Count), 0.3f);
				float t = 0f;

				// Setting this to 1 before the first tick makes the next frame start with the old
				// line in view.
				displacementFactor = 1;
				
				Func<bool> func = () => {
					t += Time.deltaTime;
					float t__ = Mathf.Clamp01(t / t_);
					displacementFactor = Mathf.SmoothStep(1f, 0f, t__);
					return t < t_;
				};

				ContinuousInvoke.Enqueue(func, tail);

				Invalidate();

			});

			actionQueue.Enqueue(action);
			// A chain starts here only if nothing else is queued; otherwise the running chain
			// starts it when that chain finishes.
			if(actionQueue.Count == 1) {
				actionQueue.Peek()();
			}
		}
	}
}
