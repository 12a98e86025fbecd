/*
 * Renders clan emblems into render textures through one shared, lazily built emblem object. The
 * singleton registers itself with the resource pool manager, which can query its memory and call
 * Clear to free the emblem. Each public drawing method follows the same steps. It builds the
 * emblem if needed, then locks mLocker and fits the emblem to the target size. Next it sets style,
 * mode, patterns and palette, and draws through MakeImage or DrawImage. Snapshots store the
 * parameters they were drawn with, so RedrawImage can repeat the same setup into a fresh texture.
 */
using System;
using System.Collections.Generic;

using Graphics;
using UnityEngine;
using Logic;
using Gui;
using static Graphics.BatchedRender;


namespace Animations
{
	/// <summary>
	/// Рисует гильдийный герб в текстуру
	/// </summary>
	[ThreadSafe]
	class ClanEmblemPhotographer : ObjectPhotographer, IResourcePool
	{
		/// <summary>
		/// Private so the only instance is the static one; registering here lets the pool manager
		/// reach the emblem for reporting and clearing.
		/// </summary>
		[ThreadSafe]
		private ClanEmblemPhotographer()
		{
			ResourcePoolsManager.Instance.Registrate(this);
		}

		private static readonly ClanEmblemPhotographer _Instance = new ClanEmblemPhotographer();

		/// <summary>
		/// Reports a fixed nonzero amount only while the emblem exists and zero after Clear; it
		/// returns true in both cases.
		/// </summary>
		[ThreadSafe]
		bool IResourcePool.GetReservedMemory(out System.Int32 cpuMem, out System.Int32 gpuMem)
		{
			cpuMem = 0;
			gpuMem = 0;

			if (mEmblem != null)
			{
				cpuMem = 777;
				gpuMem = 777;
			}

			return true;
		}

		/// <summary>
		/// Runs under the same lock as drawing, so the emblem is never deconstructed in the middle
		/// of a draw; the next public call rebuilds it through Init.
		/// </summary>
		[ThreadSafe]
		void IResourcePool.Clear()
		{
			lock (mLocker)
			{
				if (mEmblem != null)
				{
					mEmblem.Deconstruct();
					mEmblem = null;
				}
			}
		}

		[ThreadSafe]
		void IResourcePool.OnTick(System.Single dt)
		{
		}

		[ThreadSafe]
		public static ClanEmblemPhotographer Instance { get { return _Instance; } }

		/// <summary>
		/// Double-checked creation: the outer test skips the lock once the emblem exists. The
		/// bounding box is captured once here and later used by UpdateViewRect to compute zoom.
		/// </summary>
		[ThreadSafe]
		private void Init()
		{
			if (mEmblem == null)
			{
				lock (mLocker)
				{
					if (mEmblem == null)
					{
						mEmblem = new ClanEmblem();
						mEmblem.Construct();
						mEmblem.Visible = true;
						mBBox = mEmblem.BBox;
					}
				}
			}
		}

		/// <summary>
		/// Init is called again inside the lock because Clear may null the emblem between the outer
		/// call and taking the lock. Style is set first so the count is taken for that style.
		/// </summary>
		[ThreadSafe]
		public int NumPatterns(bool isFront, HeroStyle style)
		{
			Init();

			lock (mLocker)
			{
				Init();
				mEmblem.Style = style;
				return mEmblem.PatternsCount(isFront);
			}
		}

		/// <summary>
		/// The pattern is selected before reading the size, because the palette size is read from
		/// the currently set pattern.
		/// </summary>
		[ThreadSafe]
		public int PaletteSize(bool isFront, HeroStyle style, int patternId)
		{
			Init();

			lock (mLocker)
			{
				Init();
				mEmblem.Style = style;
				mEmblem.SetPattern(isFront, patternId);
			
				return mEmblem.PaletteSize(isFront);
			}
		}

		/// <summary>
		/// Textures are 1.5 times the image size, so a 64x64 image gets 96x96. Each pattern is
		/// drawn with palette (0,0). Its index is recorded in the front or back slot, and the other
		/// slot is 0.
		/// </summary>
		[ThreadSafe]
		public List<ClanEmblemSnapshot> DrawImagesOfAllPatterns(Geom2d.Size imageSize, bool isFront, HeroStyle style)
		{
			Init();
			
			List<ClanEmblemSnapshot> imagesList = new List<ClanEmblemSnapshot>();

			Geom2d.Size textureSize = imageSize * 1.5f;

			lock (mLocker)
			{
				Init();
				mEmblem.Style = style;
				mEmblem.CurRenderMode = isFront ? ClanEmblem.RenderMode.Front : ClanEmblem.RenderMode.Back;

				UpdateViewRect(textureSize);

				int iPatterns = mEmblem.PatternsCount(isFront);

				for (int i = 0; i < iPatterns; ++i)
				{
					mEmblem.SetPattern(isFront, i);
					mEmblem.SetPalette(0, 0);

					ClanEmblemSnapshot image = MakeWidget(imageSize, textureSize);

					image.SetParams(style, isFront ? i : 0, isFront ? 0 : i, 0, 0);

					imagesList.Add(image);
				}
			}

			return imagesList;
		}

		/// <summary>
		/// Renders at twice the image size. Each palette index goes into the front or back slot,
		/// and the other slot stays 0, for both drawing and SetParams.
		/// </summary>
		[ThreadSafe]
		public List<ClanEmblemSnapshot> DrawImagesOfAllColors(Geom2d.Size imageSize, bool isFront, HeroStyle style, int patternId)
		{
			Init();
			
			List<ClanEmblemSnapshot> imagesList = new List<ClanEmblemSnapshot>();

			Geom2d.Size renderSize = imageSize * 2;

			lock (mLocker)
			{
				Init();
				UpdateViewRect(renderSize);

				mEmblem.Style = style;
				mEmblem.CurRenderMode = isFront ? ClanEmblem.RenderMode.Front : ClanEmblem.RenderMode.Back;
				mEmblem.SetPattern(isFront, patternId);

				int iColors = mEmblem.PaletteSize(isFront);

				for (int i = 0; i < iColors; ++i)
				{
					if (isFront)
					{
						mEmblem.SetPalette(i, 0);
					}
					else
					{
						mEmblem.SetPalette(0, i);
					}
					ClanEmblemSnapshot image = MakeWidget(imageSize, renderSize);

					image.SetParams(style, isFront ? patternId: 0, isFront ? 0 : patternId, isFront ? i : 0, isFront ? 0 : i);

					imagesList.Add(image);
				}
			}

			return imagesList;
		}

		/// <summary>
		/// Создает текстуру с изображением герба.
		/// </summary>
		/// <returns>Готовая к рисованию текстура</returns>
		[ThreadSafe]
		public ClanEmblemSnapshot DrawImage(Geom2d.Size imageSize, HeroStyle style, int frontId, int backId, int frontColor, int backColor)
		{
			Init();
			
			Geom2d.Size renderSize = imageSize * 2;

			lock (mLocker)
			{
				Init();
				UpdateViewRect(renderSize);

				SetupEmblemParams(style, frontId, backId, frontColor, backColor);

				ClanEmblemSnapshot image = MakeWidget(imageSize, renderSize);

				image.SetParams(style, frontId, backId, frontColor, backColor);

				return image;
			}
		}

		/// <summary>
		/// Перерисовать имеющийся снапшот
		/// </summary>
		[ThreadSafe]
		public void RedrawImage(ClanEmblemSnapshot snapshot)
		{
			Init();
			
			if (snapshot != null)
			{
				Geom2d.Size renderSize = snapshot.Size * 2;

				lock (mLocker)
				{
					Init();
					UpdateViewRect(renderSize);

					SetupEmblemParams(snapshot.Style, snapshot.FrontId, snapshot.BackId, snapshot.FrontColor, snapshot.BackColor);

					RenderTextureRect image = MakeImage(renderSize);

					snapshot.SetTextureRect(image);
				}
			}
		}

		/// <summary>
		/// Unlike DrawImage, this renders at the requested size with no scale factor and returns
		/// the bare texture without a widget.
		/// </summary>
		[ThreadSafe]
		public ITextureRect DrawRawImage(Geom2d.Size imageSize, HeroStyle style, int frontId, int backId, int frontColor, int backColor)
		{
			Init();
			
			lock (mLocker)
			{
				Init();
				UpdateViewRect(imageSize);

				SetupEmblemParams(style, frontId, backId, frontColor, backColor);

				return MakeImage(imageSize);
			}
		}

		/// <summary>
		/// Draws into a texture owned by the caller and sizes the view from that texture's pixel
		/// rect.
		/// </summary>
		[ThreadSafe]
		public void DrawRawImage(RenderTextureRect dstImage, HeroStyle style, int frontId, int backId, int frontColor, int backColor)
		{
			Init();
			
			lock (mLocker)
			{
				Init();
				UpdateViewRect(dstImage.PixelRect.Size);

				SetupEmblemParams(style, frontId, backId, frontColor, backColor);
				DrawImage(dstImage);
			}
		}

		/// <summary>
		/// Mutates the shared emblem, so callers must hold mLocker.
		/// </summary>
		[ThreadSafe]
		private void SetupEmblemParams(HeroStyle style, int frontId, int backId, int frontColor, int backColor)
		{
			mEmblem.Style = style;
			mEmblem.CurRenderMode = ClanEmblem.RenderMode.Both;
			mEmblem.SetPattern(true, frontId);
			mEmblem.SetPattern(false, backId);
			mEmblem.SetPalette(frontColor, backColor);
		}

		[ThreadSafe]
		private RenderTextureRect MakeImage(Geom2d.Size renderSize)
		{
			// Adding 0.5 before truncating rounds positive sizes, e.g. 96.6 becomes 97.
			RenderTextureRect image = RenderManager.Instance.GetRenderTextureRect(RTClass.GeometrySnapshot, (int)(renderSize.width + 0.5f), (int)(renderSize.height + 0.5f), string.Empty);

			DrawImage(image);

			return image;
		}

		[ThreadSafe]
		void DrawImage(RenderTextureRect rTexture)
		{
			mEmblem.PrepareGeometry(Matrix2D.identity);
			mEmblem.DrawTemporary(0, rTexture, true, Geom2d.Size.Empty);
		}


		/// <summary>
		/// The widget rect uses imageSize while the texture uses renderSize, so the texture is
		/// larger than the area it is shown in.
		/// </summary>
		[ThreadSafe]
		private ClanEmblemSnapshot MakeWidget(Geom2d.Size imageSize, Geom2d.Size renderSize)
		{
			RenderTextureRect image = MakeImage(renderSize);

			ClanEmblemSnapshot snapshot = Widget.Spawn<ClanEmblemSnapshot>();

			snapshot.SetTextureRect(image);

			snapshot.Rect = new Geom2d.Rect(Geom2d.Vector.Empty, imageSize);

			return snapshot;
		}

		/// <summary>
		/// Example: a 100x50 image and a 20x20 box give zoom min(5, 2.5) = 2.5, with the emblem
		/// placed at (50, 25), the image center.
		/// </summary>
		[ThreadSafe]
		private void UpdateViewRect(Geom2d.Size imageSize)
		{
			// нам нужно, чтобы логическая рамка была вписана в изображение без обрезания (возможно, будут поля по одной из осей)
			float iZoom = System.Math.Min(imageSize.width / mBBox.Width, imageSize.height / mBBox.Height);

			mEmblem.Zoom = iZoom;
			mEmblem.X = imageSize.Width / 2;
			mEmblem.Y = imageSize.Height / 2;
		}

		/// <summary>
		/// Shared by every call; null before the first Init and after Clear.
		/// </summary>
		private ClanEmblem mEmblem = null;

		private Geom2d.Rect mBBox;
		
		/// <summary>
		/// Guards every use of mEmblem across threads.
		/// </summary>
		private object mLocker = new object();
	}
}
