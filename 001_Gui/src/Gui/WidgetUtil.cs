/*
 * Sets a widget's visibility, logging an error instead of failing when the widget is null.
 */
namespace Gui
{
	/// <summary>
	/// Widget util.
	/// </summary>
	public static class WidgetUtil
	{
		public static void SetVisibility(Widget widget, bool visible)
		{
			if (widget != null)
				widget.Visible = visible;
			else
				Log.e("Failed to set widget visibility: widget is null");
		}
	}
}
