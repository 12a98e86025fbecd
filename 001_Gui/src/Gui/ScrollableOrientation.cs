/*
 * Scroll axis choice: horizontal, value 0, or vertical, value 1.
 */
namespace Gui
{
	public enum ScrollableOrientation
	{
		horizontal,
		vertical
	}
}
