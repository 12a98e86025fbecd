/*
 * Fills its whole rect with one solid color, black unless fill_color is bound, emitted once as
 * static geometry through the given transform.
 */
using Animations;
using UnityEngine;

namespace Gui
{
	[TypeName("fill")]
	public sealed class FillWidget : CanvasElementWidget,
		IStaticGeometrySource
	{
		[Bind("fill_color")]
		private Color fillColor = Color.black;

		void global::Gui.IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer geometry, Matrix2D transform)
		{
			geometry.AddFill(transform.ApplyTo(LocalRect), fillColor);
		}

		public Color FillColor {
			get { return fillColor; }
			set { fillColor = value; }
		}
	}
}
