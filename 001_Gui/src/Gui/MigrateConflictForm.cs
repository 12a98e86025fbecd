/*
 * Asks the user to choose between a local account and a social network account, showing the
 * network's logo, a name and an avatar. ShowConflict spawns and fills the form, including each
 * button's name and level, and waits for the avatar if it is still loading. A press on the left or
 * right button records Local or Other and destroys the form. _OnDestroy then reports the choice
 * once through dialogChooseAccountResultAction.
 */
using System;
using Common;
using UnityEngine;

namespace Gui
{
	public sealed class MigrateConflictForm : DialogForm
	{
		public MigrateConflictForm()
		{
		}

		public event Action<Result> dialogChooseAccountResultAction;

		[BindWidget("button_left")]
		private ButtonWidget	_leftBtn;
		[BindWidget("button_right")]
		private ButtonWidget 	_rightBtn;
		[BindWidget("label_name")]
		private TextWidget	 	_userNameTxt;
		[BindWidget("social_image_logo")]
		private ImageWidget 	_social_image_logo;
		[BindWidget("widget_social_avatar")]
		private ImageWidget		_avatarImage;

		/// <summary>
		/// Stays None if the form is destroyed without a button press.
		/// </summary>
		private Result result;

		public enum Result
		{
			None,
			Local,
			Other,
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();

			ApplyProto("MigrateConflictForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();

			ButtonUtil.SetPressHandler(_leftBtn, _OnBtnPressed);
			ButtonUtil.SetPressHandler(_rightBtn, _OnBtnPressed);
		}

		private void _OnBtnPressed(ButtonWidget button)
		{
			if (button == _leftBtn) {
				result = Result.Local;
			} else if (button == _rightBtn) {
				result = Result.Other;
			}

			Destroy ();
		}

		protected override void _OnDestroy()
		{
			base._OnDestroy();

			if (dialogChooseAccountResultAction != null) {
				dialogChooseAccountResultAction(result);
				// Cleared after the call so that subscribers are notified only once.
				dialogChooseAccountResultAction = null;
			}
		}

		public void setAvatar(Graphics.Image avatar)
		{
			if (avatar == null)
				return;

			_avatarImage.Image = avatar;
		    // A 1x1 grid shows the whole image as a single frame.
		    _avatarImage.ImageCols = 1;
		    _avatarImage.ImageRows = 1;
		    _avatarImage.InvalidateData();
		}

		public void setLocalBtnText(string userName, int level)
		{
			if (!string.IsNullOrEmpty(userName))
			    _leftBtn.Format("<size=+2>" + userName + "</size>", level);
		}

		public void setSocNetBtnText(string userName, int level)
		{
			if (!string.IsNullOrEmpty(userName))
			    _rightBtn.Format("<size=+2>" + userName + "</size>", level);
		}

		public void setSocialID(SocialApi socialApi)
		{
			if (_social_image_logo != null) {
				_social_image_logo.ImageFrame = SocialNetworkLogo.GetFrameIndex(socialApi);
			}
		}

		public void setUserName(string userName)
		{
			_userNameTxt.Text = userName;
		}

		public static MigrateConflictForm ShowConflict(SocialApi socialApi, SocialUserData userData,
			string userNameSocNet, int levelSocNet, string userNameLocal, int levelLocal)
		{
			var form = Widget.Spawn<MigrateConflictForm>();

			form.setUserName(userData.userName);
			form.setSocialID(socialApi);

			// When the avatar has not loaded yet, it is set once the load event fires.
			if (userData.avatarImage == null) {
				userData.onAvatarLoaded += () => {
					form.setAvatar(userData.avatarImage);
				};
			} else {
				form.setAvatar(userData.avatarImage);
			}

			// The left button gets the local account and the right button gets the social network
			// account, matching the Local and Other results.
			form.setLocalBtnText(userNameLocal, levelLocal);
			form.setSocNetBtnText(userNameSocNet, levelSocNet);

			return form;
		}
	}
}//Gui
