using System;

namespace Gui
{
	/// <summary>
	/// Shown when the session is closed or the account banned: the player logs in again, with the
	/// account used last or with another social network.
	/// </summary>
	public sealed class LoginForm : Form
	{
		[BindWidget("button_login")]
		private ButtonWidget _loginButton;

		[BindWidget("sn_list")]
		private StackWidget _snStack;

		public LoginForm()
		{
			_formType = Form.Type.Modal;
			_layer = Gui.Layer.Dialog;
			_autoSize = WidgetAutoSize.Fill;
			_wantTouches = true;
			_consumeTouches = true;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("LoginForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			if (_loginButton != null)
				_loginButton.pressed += button =>
				{
					Destroy();
					GameCore.LoginAndPlay();
				};
			if (_snStack != null && GameCore.MainSocialApi != null)
			{
				ProfileForm.SpawnSupplementaryLoginWidgets(_snStack, socialApi =>
				{
					Destroy();
					GameCore.LoginAndPlay(socialApi);
				});
			}
		}
	}
}
