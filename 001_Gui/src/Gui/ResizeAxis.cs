/*
 * Selects which axis, X or Y, a resize applies to.
 */
namespace Gui
{
	public enum ResizeAxis
	{
		X,
		Y
	}
}
