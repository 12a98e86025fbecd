/*
 * Static geometry buffer that also takes a transform and clip rectangle.
 */
using Animations;
using Graphics;

namespace Gui
{
	public interface IDynamicGeometryBuffer : IStaticGeometryBuffer
	{
		void SetTransform(Matrix2D transform);
		void SetClipRect(Geom2d.Rect clipRect);
	}
}
