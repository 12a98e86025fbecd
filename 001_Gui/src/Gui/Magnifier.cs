namespace Gui
{
	/// <summary>
	/// Layer that stays above every other form while a text window (hint, tutorial message, chat)
	/// is open; it takes no touches of its own, so the window under it keeps working.
	/// </summary>
	public sealed class Magnifier : Form
	{
		public Magnifier()
		{
			_layer = Gui.Layer.Magnifier;
			_autoSize = WidgetAutoSize.Fill;
			_wantTouches = false;
			_consumeTouches = false;
		}
	}
}
