/*
 * Draws a fill in fill_color, half-transparent black by default, with rectangular holes, using the
 * "Hidden/GuiFill" shader. SetHolesList rebuilds the holes only when the new list differs. A color
 * change is written to the material's _Color on the next geometry update that has a material.
 */
using UnityEngine;
using Animations;
using Graphics;

namespace Gui
{
	[TypeName("holed_fill")]
	class HoledFillWidget : HoledWidget
	{		
		Geom2d.Rect[] mHoles = null;
		Color mFillColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		bool mColorUpdated = true;

		public HoledFillWidget () {
		}

		protected override void _OnConstructed()
		{
			MaterialName = "Hidden/GuiFill";
			base._OnConstructed();
		}

		[Bind("fill_color")] 
		public Color FillColor {
			get { return mFillColor; } 
			set { mFillColor = value; mColorUpdated = true; }
		}

		public void SetHolesList(Geom2d.Rect[] holesList)
		{
			if (UpdateHoles(holesList))
			{
				ClearAllHoles();
				for (int i = 0; i < holesList.Length; i++)
				{
					AddHole(holesList[i]);
				}
			}
		}

		public override void UpdateGeometry(IDynamicGeometryBuffer buffer, Matrix2D transform)
		{
			base.UpdateGeometry(buffer, transform);
			if (mColorUpdated) {
				if (Material != null) {
					mColorUpdated = false;
					Material.SetColor("_Color", mFillColor);
					RefreshMaterial();
				}
			}
		}

		/// <summary>
		/// Returns true and stores the caller's array when the count differs or any rect differs
		/// approximately; a null list leaves the holes unchanged.
		/// </summary>
		bool UpdateHoles(Geom2d.Rect[] holes)
		{
			if (holes == null)
				return false;

			if (mHoles == null || mHoles.Length != holes.Length)
			{
				mHoles = holes;
				return true;
			}

			for(int i = 0; i < holes.Length; i++)
			{
				if (!Geom2d.Rect.Approximately(holes[i], mHoles[i]))
				{
					mHoles = holes; 
					return true;
				}
			}

			return false;
		}
	}
}
