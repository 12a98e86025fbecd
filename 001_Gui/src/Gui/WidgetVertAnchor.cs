/*
 * Vertical anchors valued Top -1, Center 0, Bottom 1 and None -2.
 */
namespace Gui
{
	public enum WidgetVertAnchor
	{
		None = -2,
		Top = -1,
		Center = 0,
		Bottom = 1
	}
}
