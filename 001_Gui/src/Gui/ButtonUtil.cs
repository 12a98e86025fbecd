/*
 * Attaches a handler to a button's pressed event, logging an error instead when the button is
 * null.
 */
namespace Gui
{
	/// <summary>
	/// Button util.
	/// </summary>
	public static class ButtonUtil
	{
		public static void SetPressHandler(ButtonWidget button, System.Action<ButtonWidget> handler)
		{
			if (button != null)
				button.pressed += handler;
			else
				Log.e("Failed to set button press handler: button is null");
		}
	}
}
