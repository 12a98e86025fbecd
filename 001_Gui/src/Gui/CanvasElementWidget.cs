/*
 * Widget base that collects ImageRect geometry and keeps it in step with one element on an
 * ICanvas. The canvas calls ICanvasElement.Yield on each pass; Yield creates the element lazily,
 * places it after the previous element and calls YieldGeometry. YieldGeometry rebuilds static
 * geometry, lets a dynamic source update, pushes only the parts flagged in commitActions, and then
 * clears the flags. Geometry arrives through the IStaticGeometryBuffer and IDynamicGeometryBuffer
 * methods, which append or replace entries and raise flags. The list holds one reference per
 * ImageRect, released on clear, clip or destroy, and discarding the element raises flags so the
 * next Yield re-sends everything.
 */
using System.Collections.Generic;

using Animations;
using Graphics;
using Geom2d;

using UnityEngine;

using Rect = Geom2d.Rect;


namespace Gui
{
	public abstract class CanvasElementWidget : AnchorWidget, ICanvasElement, IStaticGeometryBuffer, IDynamicGeometryBuffer
	{
		protected const int INVALID_ID = -1;

		/// <summary>
		/// The canvas and element id this widget currently holds; ICanvasElement_Discard resets
		/// both together, and INVALID_ID means no element exists.
		/// </summary>
		private ICanvas currentCanvas = null;
		private int currentElementId = INVALID_ID;

		/// <summary>
		/// Set through SetTransform and applied to the canvas element; separate from the transform
		/// passed into Yield.
		/// </summary>
		private Matrix2D transform = Matrix2D.identity;
		private Color color = Color.white;
		private Rect clipRect = Rect.Empty;

		/// <summary>
		/// When set, the element is drawn as one material fill and imageRectList is not pushed.
		/// </summary>
		private MaterialHolder material = null;
		/// <summary>
		/// Each entry holds one reference owned by this widget, released by ClearGeometry and
		/// ClipGeometry.
		/// </summary>
		private readonly List<ImageRect> imageRectList = new List<ImageRect>(1);

		/// <summary>
		/// Bitmask of pending canvas updates; YieldGeometry carries them out and resets it to
		/// Default.
		/// </summary>
		private CommitAction commitActions = CommitAction.Default;

		/// <summary>
		/// Set by OnLodChange; when false, Yield removes the element.
		/// </summary>
		private bool Enabled = true;

		//--------------------------------------------------------------------------
		// construct
		//--------------------------------------------------------------------------
		protected CanvasElementWidget() { }

		//--------------------------------------------------------------------------
		// ICanvasElement Members
		//--------------------------------------------------------------------------
		int ICanvasElement.Yield(ICanvas canvas, ref Matrix2D transform, int previousElementId)
		{
			// Stays INVALID_ID when there is no canvas or the widget is hidden, which tells the
			// caller that nothing was placed.
			int currentId = INVALID_ID;
			// Moving to another canvas removes the element from the old one first, because the
			// stored element id belongs to that canvas.
			if (currentCanvas != canvas)
			{
				ICanvasElement_Discard();
				currentCanvas = canvas;
			}

			if (currentCanvas != null)
			{
				if (Enabled && worldVisible)
				{
					if (currentElementId == INVALID_ID)
					{
						// The flag tells the canvas whether this widget also implements
						// IDynamicGeometrySource.
						currentElementId = canvas.AddElement(this is IDynamicGeometrySource);
					}

					// Placement runs on every yield, not only on creation, so a changed
					// previousElementId is applied each pass.
					canvas.PlaceElementAfter(currentElementId, previousElementId);

					currentId = YieldGeometry(currentCanvas, ref transform, currentElementId);
				}
				else
				{
					// A hidden or LOD-disabled widget gives up its element; showing it again
					// creates a fresh one, and the discard flags force a full rebuild.
					if (currentElementId != INVALID_ID)
					{
						ICanvasElement_Discard();
					}
				}
			}

			return currentId;
		}

		void ICanvasElement.Discard(ICanvas canvas)
		{
			// A request from a canvas this widget is not attached to is ignored.
			if (currentCanvas == canvas)
			{
				ICanvasElement_Discard();
			}
		}

		//--------------------------------------------------------------------------
		// IStaticGeometryBuffer Members
		//--------------------------------------------------------------------------
		void IStaticGeometryBuffer.Add(List<ImageRect> list, bool clearList)
		{
			int count = list.Count;
			for (int i = 0; i < count; ++i)
			{
				ImageRect rect = list[i];
				// With clearList, the list's reference moves into this widget without AddRef;
				// otherwise AddRef gives the widget its own reference while the caller keeps
				// theirs.
				if (clearList)
				{
					imageRectList.Add(rect);
				}
				else
				{
					imageRectList.Add(rect.AddRef());
				}
			}

			if (clearList)
			{
				list.Clear();
			}

			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.Add(List<ImageRect> list, Geom2d.Vector offset, bool clearList)
		{
			int count = list.Count;
			for (int i = 0; i < count; ++i)
			{
				// The offset result is what gets stored. With clearList, the source entry is
				// released because the list is emptied afterwards; without it, the source entry is
				// left as it was.
				ImageRect rect = list[i].Offset(offset.x, offset.y);
				if (clearList)
				{
					list[i].Release();
				}
				imageRectList.Add(rect);
			}

			if (clearList)
			{
				list.Clear();
			}

			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.AddImage(ImageRect imageRect)
		{
			// The ImageRect is stored without AddRef, so the caller's reference becomes the
			// widget's and is released later by ClearGeometry.
			imageRectList.Add(imageRect);
			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.AddImage(Rect rect, ITextureRect texture)
		{
			imageRectList.Add(new ImageRect(rect, texture));
			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.AddImage(Rect rect, ITextureRect texture, Rect uvRect)
		{
			imageRectList.Add(new ImageRect(rect, texture, uvRect));
			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.AddImage(Rect rect, ITextureRect texture, Color color)
		{
			imageRectList.Add(new ImageRect(rect, texture, color));
			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.AddImage(Rect rect, ITextureRect texture, Rect uvRect, Color color)
		{
			imageRectList.Add(new ImageRect(rect, texture, uvRect, color));
			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.AddFill(Rect rect, Color color)
		{
			imageRectList.Add(new ImageRect(rect, color));
			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.AddImageFrame(Rect rect, Image image, Rect uvRect, ScaleGrid scaleGrid)
		{
			((IStaticGeometryBuffer)this).AddImageFrame(rect, image, uvRect, scaleGrid, Color.white);
		}

		void IStaticGeometryBuffer.AddImageFrame(Rect rect, Image image, Rect uvRect, ScaleGrid scaleGrid, Color color)
		{
			((IStaticGeometryBuffer)this).AddImageFrame(rect, image, uvRect, scaleGrid, color, RotateDirection.None, false, false);
		}

		void IStaticGeometryBuffer.AddImageFrame(Rect rect, Image image, Rect uvRect, ScaleGrid scaleGrid, RotateDirection rotate, bool horzFlip, bool vertFlip)
		{
			((IStaticGeometryBuffer)this).AddImageFrame(rect, image, uvRect, scaleGrid, Color.white, rotate, horzFlip, vertFlip);
		}

		/// <summary>
		/// Nine-slice drawing. The grid's indents give an inner rectangle (_rect - rectIndent) in
		/// destination units and a matching one in the image frame size for uv, and each of up to
		/// nine pieces spans between outer and inner edges. Along x the columns are [outer.x0,
		/// inner.x0], [inner.x0, inner.x1] and [inner.x1, outer.x1], and likewise along y, so a
		/// border of zero width gives empty pieces, which are skipped.
		/// </summary>
		void IStaticGeometryBuffer.AddImageFrame(Rect rect, Image image, Rect uvRect, ScaleGrid scaleGrid, Color color, RotateDirection rotate, bool horzFlip, bool vertFlip)
		{
			if (scaleGrid != ScaleGrid.empty)
			{
				Rect _uvRect = uvRect;
				Rect _rect = rect;

				RectIndent uvRectIndent = scaleGrid.ToRectIndent((Vector)image.FrameSize);
				RectIndent rectIndent = scaleGrid.ToRectIndent();
				bool needHollow = scaleGrid.hollowCenter;

				// Only the destination rect and its indents are mirrored; the uv pieces are cut
				// from the unflipped source.
				if (horzFlip)
				{
					_rect.HorzFlip();
					rectIndent.HorzInvert();
				}
				if (vertFlip)
				{
					_rect.VertFlip();
					rectIndent.VertInvert();
				}

				Rect fillRect;
				Rect imageRect;

				ImageRect imageR = null;

				fillRect = new Rect(_rect.pt00, (_rect - rectIndent).pt00, horzFlip, vertFlip);
				if (!fillRect.IsEmpty)
				{
					imageRect = new Rect(_uvRect.pt00, (_uvRect - uvRectIndent).pt00, horzFlip, vertFlip);
					imageR = new ImageRect(fillRect, image, imageRect, color);
					imageRectList.Add(imageR);
				}

				fillRect = new Rect(new Vector((_rect - rectIndent).Pt00.x, _rect.Pt00.y), (_rect - rectIndent).Pt01, horzFlip, vertFlip);
				if (!fillRect.IsEmpty)
				{
					imageRect = new Rect(new Vector((_uvRect - uvRectIndent).Pt00.x, _uvRect.Pt00.y), (_uvRect - uvRectIndent).Pt01, horzFlip, vertFlip);
					imageR = new ImageRect(fillRect, image, imageRect, color);
					imageRectList.Add(imageR);
				}

				fillRect = new Rect(new Vector((_rect - rectIndent).Pt11.x, _rect.Pt00.y), new Vector(_rect.pt11.x, (_rect - rectIndent).pt00.y), horzFlip, vertFlip);
				if (!fillRect.IsEmpty)
				{
					imageRect = new Rect(new Vector((_uvRect - uvRectIndent).Pt11.x, _uvRect.Pt00.y), new Vector(_uvRect.pt11.x, (_uvRect - uvRectIndent).pt00.y), horzFlip, vertFlip);
					imageR = new ImageRect(fillRect, image, imageRect, color);
					imageRectList.Add(imageR);
				}

				fillRect = new Rect(new Vector(_rect.pt00.x, (_rect - rectIndent).pt00.y), (_rect - rectIndent).Pt10, horzFlip, vertFlip);
				if (!fillRect.IsEmpty)
				{
					imageRect = new Rect(new Vector(_uvRect.pt00.x, (_uvRect - uvRectIndent).pt00.y), (_uvRect - uvRectIndent).Pt10, horzFlip, vertFlip);
					imageR = new ImageRect(fillRect, image, imageRect, color);
					imageRectList.Add(imageR);
				}

				fillRect = new Rect((_rect - rectIndent).Pt00, (_rect - rectIndent).Pt11, horzFlip, vertFlip);
				// The centre piece is left out when the grid asks for a hollow centre.
				if (!fillRect.IsEmpty && !needHollow)
				{
					imageRect = new Rect((_uvRect - uvRectIndent).Pt00, (_uvRect - uvRectIndent).Pt11, horzFlip, vertFlip);
					imageR = new ImageRect(fillRect, image, imageRect, color);
					imageRectList.Add(imageR);
				}

				fillRect = new Rect(new Vector((_rect - rectIndent).pt11.x, (_rect - rectIndent).pt00.y), new Vector(_rect.pt11.x, (_rect - rectIndent).pt11.y), horzFlip, vertFlip);
				if (!fillRect.IsEmpty)
				{
					imageRect = new Rect(new Vector((_uvRect - uvRectIndent).pt11.x, (_uvRect - uvRectIndent).pt00.y), new Vector(_uvRect.pt11.x, (_uvRect - uvRectIndent).pt11.y), horzFlip, vertFlip);
					imageR = new ImageRect(fillRect, image, imageRect, color);
					imageRectList.Add(imageR);
				}

				fillRect = new Rect(new Vector(_rect.pt00.x, (_rect - rectIndent).pt11.y), new Vector((_rect - rectIndent).pt00.x, _rect.pt11.y), horzFlip, vertFlip);
				if (!fillRect.IsEmpty)
				{
					imageRect =	new Rect(new Vector(_uvRect.pt00.x, (_uvRect - uvRectIndent).pt11.y), new Vector((_uvRect - uvRectIndent).pt00.x, _uvRect.pt11.y), horzFlip, vertFlip);
					imageR = new ImageRect(fillRect, image, imageRect, color);
					imageRectList.Add(imageR);
				}

				fillRect = new Rect((_rect - rectIndent).Pt10, new Vector((_rect - rectIndent).pt11.x, _rect.pt11.y), horzFlip, vertFlip);
				if (!fillRect.IsEmpty)
				{
					imageRect = new Rect((_uvRect - uvRectIndent).Pt10, new Vector((_uvRect - uvRectIndent).pt11.x, _uvRect.pt11.y), horzFlip, vertFlip);
					imageR = new ImageRect(fillRect, image, imageRect, color);
					imageRectList.Add(imageR);
				}

				fillRect = new Rect((_rect - rectIndent).pt11, _rect.pt11, horzFlip, vertFlip);
				if (!fillRect.IsEmpty)
				{
					imageRect = new Rect((_uvRect - uvRectIndent).pt11, _uvRect.pt11, horzFlip, vertFlip);
					imageR = new ImageRect(fillRect, image, imageRect, color);
					imageRectList.Add(imageR);
				}
			}
			else
			{
				// Without a grid, one quad is drawn, and flipping is done by mirroring its uv
				// rect.
				if (horzFlip)
				{
					uvRect.HorzFlip();
				}
				if (vertFlip)
				{
					uvRect.VertFlip();
				}

				ImageRect imageR = new ImageRect(rect, image, uvRect, color);
				imageRectList.Add(imageR);
			}

			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.SetImageRectList(List<ImageRect> list)
		{
			// Replaces all geometry with the list's contents; the zero-offset Add with clearList
			// releases each source entry and empties the caller's list.
			IStaticGeometryBuffer _this = (IStaticGeometryBuffer)this;
			_this.ClearGeometry();
			_this.Add(list, Vector.Zero, true);
			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.SetMaterial(MaterialHolder material, Color color)
		{
			IStaticGeometryBuffer _this = (IStaticGeometryBuffer)this;
			_this.ClearGeometry();
			this.material = material;
			this.color = color;
			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.Clip(Rect clipRect)
		{
			// Each entry is replaced by its intersection with clipRect and the old one is
			// released, so the list still holds one reference per entry.
			ClipGeometry(clipRect);
			commitActions |= CommitAction.PushGeometry;
		}

		void IStaticGeometryBuffer.ClearGeometry()
		{
			ClearGeometry();
		}

		Color IStaticGeometryBuffer.GetColor()
		{
			return color;
		}

		void IStaticGeometryBuffer.SetColor(Color value)
		{
			// Only the color flag is raised; geometry is not re-sent.
			color = value;
			commitActions |= CommitAction.SetColor;
		}

		//--------------------------------------------------------------------------
		// IDynamicGeometryBuffer Members
		//--------------------------------------------------------------------------
		void IDynamicGeometryBuffer.SetTransform(Matrix2D value)
		{
			transform = value;
			commitActions |= CommitAction.SetTransform;
		}

		void IDynamicGeometryBuffer.SetClipRect(Rect rect)
		{
			clipRect = rect;
			// Raises the SetTransform flag, which also makes YieldGeometry send the clip rect.
			commitActions |= CommitAction.SetTransform;
		}

		//--------------------------------------------------------------------------
		// AnchorWidget OverridableMethods
		//--------------------------------------------------------------------------
		protected override void _OnDestroy()
		{
			// Geometry references are released before the element is removed from the canvas.
			ClearGeometry();
			ICanvasElement_Discard();

			base._OnDestroy();
		}

		public override void OnRemovedFromHierarchy()
		{
			// Only the canvas element is removed; the ImageRect list is kept.
			ICanvasElement_Discard();

			base.OnRemovedFromHierarchy();
		}

		public override void OnRemovedFromParent()
		{
			ICanvasElement_Discard();

			base.OnRemovedFromParent();
		}

		public override void OnUpdateView()
		{
			base.OnUpdateView();

			// Asks the next Yield to clear static geometry and rebuild it from the
			// IStaticGeometrySource.
			commitActions |= CommitAction.SpawnGeometry;
		}

		protected override void OnLodChange()
		{
			// Enabled only when Lod is below float.Epsilon: Lod 0 keeps drawing, while any
			// positive Lod such as 0.5 hides the widget.
			Enabled = (Lod < float.Epsilon);
		}

		//--------------------------------------------------------------------------
		// private Members
		//--------------------------------------------------------------------------
		private void ClipGeometry(Rect rect)
		{
			int count = imageRectList.Count;
			for (int i = 0; i < count; ++i)
			{
				ImageRect current = imageRectList[i];
				ImageRect clipped = current.Intersect(rect);
				current.Release();
				imageRectList[i] = clipped;
			}
		}

		/// <summary>
		/// Carries out pending work in a fixed order: rebuild static geometry, update dynamic
		/// geometry, push geometry, transform, color and clip rect as flagged, and finally clear
		/// all flags. Returns id unchanged.
		/// </summary>
		private int YieldGeometry(ICanvas canvas, ref Matrix2D transform, int id)
		{
			CanvasElementWidget _this = this;

			IStaticGeometrySource staticGeometrySource = _this.AsIStaticGeometrySource;
			if ((commitActions & CommitAction.SpawnGeometry) != 0)
			{
				// Clearing first releases the old references and raises PushGeometry, so even a
				// source that adds nothing causes the canvas element to be cleared.
				ClearGeometry();
				if (null != staticGeometrySource)
				{
					staticGeometrySource.CreateGeometry(this, transform);
				}
			}

			IDynamicGeometrySource dynamicGeometrySource = _this.AsIDynamicGeometrySource;
			if (null != dynamicGeometrySource)
			{
				// Dynamic geometry is updated on every yield, not only when a flag is set.
				dynamicGeometrySource.UpdateGeometry(this, transform);
			}

			if ((commitActions & CommitAction.PushGeometry) != 0)
			{
				// The bounds sent to the canvas are LocalRect mapped through the transform passed
				// into Yield.
				Rect dynamicRect = transform.ApplyTo(LocalRect);

				if (null != material)
				{
					// A material takes precedence over any image rects; with no material and an
					// empty list, the canvas element is cleared.
					canvas.SetFillRect(id, dynamicRect, material, color, dynamicRect);
				}
				else if (imageRectList.Count > 0)
				{
					canvas.SetImageRectList(id, imageRectList, dynamicRect);
				}
				else
				{
					canvas.ClearElement(id);
				}
			}

			if ((commitActions & CommitAction.SetTransform) != 0)
			{
				canvas.ClearElementTransformation(id);
				// Uses the field set by SetTransform, not the transform parameter.
				canvas.ApplyElementTransformation(id, ref this.transform);

			}

			if ((commitActions & CommitAction.SetColor) != 0)
			{
				canvas.SetElementColor(id, color);
			}

			if ((commitActions & CommitAction.SetTransform) != 0)
			{
				// The clip rect is sent under the SetTransform flag, which SetClipRect raises.
				canvas.SetElementHwClipRect(id, clipRect);
			}

			// Resetting last means every flag raised before this point is consumed by this pass.
			commitActions = CommitAction.Default;

			return id;
		}

		private void DiscardGeometry(ICanvas canvas)
		{
			// Raising these flags makes the next Yield, on whichever canvas, rebuild geometry and
			// re-send transform and color.
			commitActions |= CommitAction.SpawnGeometry | CommitAction.SetTransform | CommitAction.SetColor;
		}

		private void ICanvasElement_Discard()
		{
			if (currentCanvas != null)
			{
				// The flags and the removal happen only if an element was created, but canvas and
				// id are reset in every case.
				if (currentElementId > INVALID_ID)
				{
					DiscardGeometry(currentCanvas);
					currentCanvas.RemoveElement(currentElementId);
				}
				currentElementId = INVALID_ID;
				currentCanvas = null;
			}
		}

		private void ClearGeometry()
		{
			int count = imageRectList.Count;
			for (int i = 0; i < count; i++)
			{
				// Each entry's widget-owned reference is given back before the list is emptied.
				int refs = imageRectList[i].Release();
			}
			imageRectList.Clear();
			// Raised so the next Yield clears or refills the canvas element.
			commitActions |= CommitAction.PushGeometry;
		}

		//--------------------------------------------------------------------------
		// private types
		//--------------------------------------------------------------------------
		private enum CommitAction
		{
			/// <summary>
			/// Default means nothing is pending.
			/// </summary>
			Default = 0,

			SpawnGeometry = (1 << 0),
			PushGeometry = (1 << 1),
			SetColor = (1 << 2),
			SetTransform = (1 << 3),
			/// <summary>
			/// Same bit as SetTransform, so raising either one requests both the transform update
			/// and the clip rect update.
			/// </summary>
			SetClipRect = (1 << 3),
		}
	};
};
