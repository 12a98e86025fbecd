/*
 * Static geometry source that can refill a dynamic buffer with a transform.
 */
using Animations;
using Graphics;

namespace Gui
{
	public interface IDynamicGeometrySource : IStaticGeometrySource
	{
		[NoUnity]
		void UpdateGeometry(IDynamicGeometryBuffer buffer, Matrix2D transform);
	}
}
