/*
 * Widget auto-size modes: None, Width, Height or Fill; None is zero.
 */
namespace Gui
{
	public enum WidgetAutoSize
	{
		None,
		Width,
		Height,
		Fill
	}
}
