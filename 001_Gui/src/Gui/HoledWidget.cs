/*
 * Draws the widget rect minus any number of rectangular holes, as a list of fill rects passed to
 * RectListWidget. Hole ids are slot indexes in mHoles, and freed slots are reused through
 * mFreeIds. Changes only set mNeedRefresh; the fill rects are rebuilt at the next UpdateGeometry.
 * Both lists come from ListPool and are returned on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Animations;
using System;

namespace Gui
{
	internal class HoledWidget : RectListWidget
	{
		class HoleInfo
		{
			bool isActive = false;
			Geom2d.Rect hole = Geom2d.Rect.Empty;

			public bool IsActive { get { return isActive; } }
			public Geom2d.Rect Hole { get { return hole ; } }
			
			public void Activate( Geom2d.Rect hole )
			{
				isActive = true;
				this.hole = hole;
			}
			
			public void Deactivate()
			{
				isActive = false;
			}
		}

		List<int> mFreeIds;
		List<HoleInfo> mHoles;
		bool mNeedRefresh;

		public HoledWidget () {
		}

		protected override void _OnConstructed() {
			base._OnConstructed();
			mFreeIds = ListPool<int>.Instance.Allocate();
			mHoles = ListPool<HoleInfo>.Instance.Allocate();
			mNeedRefresh = true;
		}

		protected override void _OnDestroy() {
			ListPool<int>.Instance.Free( ref mFreeIds );
			ListPool<HoleInfo>.Instance.Free( ref mHoles );
			base._OnDestroy();
		}

		public int AddHole(Geom2d.Rect hole)
		{
			// Holes are clipped to the widget. An empty result still takes an id but does not
			// force a rebuild.
			hole = hole.Intersect(LocalRect);
			if (!hole.IsEmpty)
			{
				mNeedRefresh = true;
			}

			int result;
			// The most recently freed id is reused first.
			if (mFreeIds.Count > 0)
			{
				result = mFreeIds[mFreeIds.Count - 1];
				mFreeIds.RemoveAt(mFreeIds.Count - 1);
			} else
			{
				mHoles.Add(new HoleInfo());
				result = mHoles.Count - 1;
			}
			
			mHoles[result].Activate(hole);
			return result;
		}

		public void RemoveHole(int id)
		{
			if (mHoles != null && id >= 0 && id < mHoles.Count)
			{
				if (!mHoles[id].Hole.IsEmpty)
				{
					mNeedRefresh = true;
				}
				
				mHoles[id].Deactivate();
				mFreeIds.Add(id);
			}
		}

		public Geom2d.Rect GetHole(int id)
		{
			if (mHoles != null && id >= 0 && id < mHoles.Count && mHoles[id].IsActive)
			{
				return mHoles[id].Hole;				
			}
			return Geom2d.Rect.Empty;
		}

		public void ClearAllHoles()
		{
			if (mHoles != null && mHoles.Count > 0)
			{
				mNeedRefresh = true;
				// Every previously returned id becomes invalid.
				mHoles.Clear();
				mFreeIds.Clear();
			}
		}

		/// <summary>
		/// Splits the widget by every active hole's edges and keeps each cell whose center lies in
		/// no hole. Example: a 100x100 widget with a hole from (40,40) to (60,60) gives x and y
		/// cuts 0, 40, 60, 100. That makes 9 cells, and dropping the center cell leaves 8 rects.
		/// </summary>
		public override void UpdateGeometry(IDynamicGeometryBuffer buffer, Matrix2D transform)
		{
			if (mNeedRefresh)
			{
				mNeedRefresh = false;

				List<float> xList = ListPool<float>.Instance.Allocate();
				List<float> yList = ListPool<float>.Instance.Allocate();
				
				xList.Add(0);
				xList.Add(Width);
				yList.Add(0);
				yList.Add(Height);

				for(int i = 0; i < mHoles.Count; i++)
				{
					if (mHoles[i].IsActive)
					{
						Geom2d.Rect hole = mHoles[i].Hole;
						if (!hole.IsEmpty)
						{
							xList.Add(hole.pt00.x);
							xList.Add(hole.pt11.x);
							yList.Add(hole.pt00.y);
							yList.Add(hole.pt11.y);
						}
					}
				}
				
				xList.Sort();
				yList.Sort();

				List<Geom2d.Rect> fillRects = ListPool<Geom2d.Rect>.Instance.Allocate();
				float x0 = xList[0];
				for(int x = 1; x < xList.Count; x++)
				{
					// Skips gaps under 0.001 from duplicate cuts without moving x0, so the next
					// cell starts at the same edge.
					if (xList[x] - x0 < 0.001f) { continue; }
					float y0 = yList[0];
					for(int y = 1; y < yList.Count; y++)
					{
						if (yList[y] - y0 < 0.001f) { continue; }
						bool ok = false;
						float xm = (x0 + xList[x])*0.5f;
						float ym = (y0 + yList[y])*0.5f;
						for(int i = 0; i < mHoles.Count; i++)
						{
							if (mHoles[i].IsActive)
							{
								if (mHoles[i].Hole.Contains(xm, ym))
								{
									ok = true;
									break;
								}
							}
						}
						if (!ok)
						{
							Geom2d.Rect r = new Geom2d.Rect(x0, y0, xList[x] - x0, yList[y] - y0);
							fillRects.Add(r);
						}
						y0 = yList[y];
					}
					x0 = xList[x];
				}
				
				SetRectList(fillRects, GetUVProducer());
				
				ListPool<Geom2d.Rect>.Instance.Free( ref fillRects );
				ListPool<float>.Instance.Free( ref xList );
				ListPool<float>.Instance.Free( ref yList );
			}

			base.UpdateGeometry(buffer, transform);
		}

		/// <summary>
		/// No UV producer by default; subclasses may supply one for the rect mesh.
		/// </summary>
		protected virtual Func<Vector3, Vector2> GetUVProducer() {
			return null;
		}
	}
}
