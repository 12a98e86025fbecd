namespace Gui
{
	/// <summary>
	/// Full-screen picture over everything else (intro, comic); it takes every touch while it is
	/// up.
	/// </summary>
	public abstract class SplashForm : Form
	{
		protected SplashForm()
		{
			_formType = Form.Type.Modal;
			_layer = Gui.Layer.Top;
			_autoSize = WidgetAutoSize.Fill;
			_wantTouches = true;
			_consumeTouches = true;
		}
	}
}
