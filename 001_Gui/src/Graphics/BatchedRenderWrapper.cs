/*
 * Adapts a BatchedRender so it can sit where an ITextureRect is expected, while still exposing the
 * IBatchedRender calls, which are passed straight to the wrapped render. The wrapper puts its own
 * color and 2D transform on top of everything it draws. It reports itself as a rect with no source
 * texture that never merges. Its lifetime follows the reference count: once the last reference is
 * released, an owned render is cleared and the link to it dropped, after which IsValid is false
 * and QueryInterface yields null.
 */
using System.Collections.Generic;
using Animations;
using Graphics;
using Geom2d;
using UnityEngine;

namespace Graphics
{
	// Makes BatchedRender interface compatible with ITextureRect interface to be incorporated in renderables
	public sealed class BatchedRenderWrapper : ITextureRect, IBatchedRender, BatchedRender.IInternalRender
	{
		private BatchedRender mRender;
		/// <summary>
		/// When true, releasing the last reference also calls Clear on the render; when false the
		/// render is only detached.
		/// </summary>
		private bool mOwnRender;
		/// <summary>
		/// Width, Height and PixelRect are read from this rect; at the unit-square default both
		/// sizes round to 1.
		/// </summary>
		private Geom2d.Rect mViewRect = Geom2d.Rect.UnitSquare;	// viewport rectangle
		/// <summary>
		/// Wrapper-level transform applied last in Draw; ClearTransform resets it to identity and
		/// ApplyTransform multiplies more onto it.
		/// </summary>
		private Matrix2D mTransform = Matrix2D.identity;
		private Color mColor = Color.white;

		public BatchedRenderWrapper(int imageId, BatchedRender render, bool ownRender = true): base(imageId)
		{
			mRender = render;
			mOwnRender = ownRender;
		}

		void BatchedRender.IInternalRender.Prepare()
		{
		}

		/// <summary>
		/// Bridges the internal render callback to the public Draw; the unit-square transform is
		/// not used and the clip rect is converted to a UnityEngine rect.
		/// </summary>
		void BatchedRender.IInternalRender.Draw(Geom2d.Rect clipRect, Matrix2D userTransform, Color userColor, BatchedRender.RenderOptions rOptions, Matrix2D unitSquareTransform)
		{
			this.Draw((UnityEngine.Rect)clipRect, userTransform, userColor, rOptions);
		}

		public override int Release()
		{
			// The check runs before base.Release, so a count of 1 here means this call drops the
			// last reference.
			if (_RefCount == 1)
			{	// reference will be 0 after release
				// we must clear the render

				if (mRender != null)
				{
					if (mOwnRender)
					  mRender.Clear();
					mRender = null;
				}
			}
			return base.Release();
		}
			

		public void ClearTransform()
		{
			mTransform = Matrix2D.identity;
		}

		public void ApplyTransform(ref Matrix2D transform)
		{
			mTransform.MultBy(ref transform);
		}

		public Color GetColor()
		{
			return mColor;
		}

		public Color SetColor(Color color)
		{
			return mColor = color;
		}

		public override T QueryInterface<T>()
		{
			// Returns null once the render is detached, so a released wrapper no longer hands out
			// its interfaces.
			return (mRender != null) ? (this as T) : null;
		}

		public override bool IsValid { get { return mRender != null; } }
		public override int Width { get { return Mathf.RoundToInt(mViewRect.Width); } }
		public override int Height { get { return Mathf.RoundToInt(mViewRect.Height); } }
		public override ITextureProvider Texture { get { return null; } }
		public override ITextureProvider TextureAChannel { get { return null; } }
		public override AlphaCompressionFormat AlphaFormat { get { return AlphaCompressionFormat.NONE; } }

		public override bool CanMerge(ITextureRect texRect) { return false; }

		public override Geom2d.Rect TexRect { get { return Geom2d.Rect.UnitSquare; } }

		public override Geom2d.Rect PixelRect { get { return new Geom2d.Rect(0.0f, 0.0f, mViewRect.Width, mViewRect.Height); } }

		#region BatchedRender implementation

		/// <summary>
		/// The members in this region forward to mRender unchanged and expect the last reference
		/// not yet released, since mRender is null after that.
		/// </summary>
		public bool Enabled
		{
			get { return mRender.Enabled; }
			set { mRender.Enabled = value; }
		}

		public int GeometriesNumber()
		{
			return mRender.GeometriesNumber();
		}

		public int RequestGeometryId(bool bNeedToBatch, string sDbgInfo = "")
		{
			return mRender.RequestGeometryId(bNeedToBatch, sDbgInfo);
		}

		public bool FreeGeometryId(int nGeometryId)
		{
			return mRender.FreeGeometryId(nGeometryId);
		}

		public void PlaceAfter(int nGeometryId, int nPrevGeometryId)
		{
			mRender.PlaceAfter(nGeometryId, nPrevGeometryId);
		}

		public void SetImageRectList(int nGeometryId, List<ImageRect> theList, Geom2d.Rect theBBox)
		{
			mRender.SetImageRectList(nGeometryId, theList, theBBox);
		}

		public void SetFillRect(int nGeometryId, Geom2d.Rect theRect, Color theColor, Graphics.MaterialHolder customMaterial, Geom2d.Rect theBBox)
		{
			mRender.SetFillRect(nGeometryId, theRect, theColor, customMaterial, theBBox);
		}

		public void SetEmpty(int nGeometryId)
		{
			mRender.SetEmpty(nGeometryId);
		}

		public void AdjustColor(int nGeometryId, Color color)
		{
			mRender.AdjustColor(nGeometryId, color);
		}

		public Color GetColorModifier(int nGeometryId)
		{
			return mRender.GetColorModifier(nGeometryId);
		}

		public void SetColor(int nGeometryId, Color color)
		{
			mRender.SetColor(nGeometryId, color);
		}

		public void ClearTransformation(int nGeometryId)
		{
			mRender.ClearTransformation(nGeometryId);
		}

		public void Translate(int nGeometryId, Vector shift)
		{
			mRender.Translate(nGeometryId, shift);
		}

		public void ApplyTransformation(int nGeometryId, ref Matrix2D mTransform)
		{
			mRender.ApplyTransformation(nGeometryId, ref mTransform);
		}

		public void SetClipping(int nGeometryId, Geom2d.Rect rect)
		{
			mRender.SetClipping(nGeometryId, rect);
		}

		public int GetSubgeometriesNumber(int nGeometryId)
		{
			return mRender.GetSubgeometriesNumber(nGeometryId);
		}

		public bool EligibleForBatching(int nGeometryId)
		{
			return mRender.EligibleForBatching(nGeometryId);
		}

		public void RefreshGeometry()
		{
			mRender.RefreshGeometry();
		}

		public void Draw(UnityEngine.Rect clipRect, Matrix2D transform, Color color, BatchedRender.RenderOptions rOptions)
		{
			// The caller's color is tinted by the wrapper color; only a non-white result turns on
			// COLORIZE, so white times white leaves the options as passed.
			color *= mColor;
			if (color != Color.white)
			{
				rOptions |= BatchedRender.RenderOptions.COLORIZE;
			}

			var sysTransl = Gui.GuiSystem.Translation;
			var sysScale = Gui.GuiSystem.Scale;
			// The transform argument is replaced, not combined: the result is the screen
			// local-to-global transform, then the GUI system translation and uniform scale, then
			// the wrapper's own transform.
			transform = GuiScreenInfo.Local2GlobalTransform();
			transform = transform.Mult(Matrix2D.TranslateScale(sysTransl.x, sysTransl.y, sysScale, sysScale));

			transform.MultBy(ref mTransform);

			mRender.Draw(clipRect, transform, color, rOptions);
		}

		public void Clear()
		{
			mRender.Clear();
		}

		#endregion
	}
}
