/*
 * Horizontal anchors: Left -1, Center 0, Right 1, None -2; Min and Max alias Left and Right.
 */
namespace Gui
{
	public enum WidgetHorzAnchor
	{
		None = -2,
		Left = -1,
		Center = 0,
		Right = 1,
		Min = Left,
		Max = Right
	}
}
