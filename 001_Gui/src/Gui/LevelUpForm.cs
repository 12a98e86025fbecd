/*
 * Shows the level-up dialog. StartSession spawns the form, fills in the level text and shows the
 * share button only when sharing is allowed. Sharing publishes to every network and destroys the
 * form when publishing finishes. Each network that reports success claims the token's reward.
 */
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	/// <summary>
	/// Congratulation on the new level. A player of level 10 and more may share it; a level-up
	/// token from the server then also brings a reward for the post.
	/// </summary>
	public sealed class LevelUpForm : DialogForm
	{
		private const string TOKEN_TYPE = "level_up";

		[BindWidget("label_level")]
		private TextWidget _levelLabel;

		[BindWidget("button_ok")]
		private ButtonWidget _okButton;

		[BindWidget("button_share")]
		private ButtonWidget _shareButton;

		private int _level;

		public static LevelUpForm StartSession(bool canShare, int level)
		{
			var form = Widget.Spawn<LevelUpForm>();
			form._level = level;
			if (form._levelLabel != null)
				form._levelLabel.Text = Common.TextManager.Singleton.ParseAndFormat("LEVEL_UP_TEXT", level);
			if (form._shareButton != null)
				form._shareButton.Visible = canShare;
			return form;
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("LevelUpForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_okButton != null)
				_okButton.pressed += b => Destroy();
			if (_shareButton != null)
				_shareButton.pressed += _OnShare;
			Audio.SoundManager.PlaySoundCoroutine("level_up");
		}

		private void _OnShare(ButtonWidget button)
		{
			// The button is disabled first, so a second press cannot publish twice.
			button.SetState(ButtonWidget.State.Disabled);
			PartialSessionTokenProtocolModel token = Social.PublishUtil.GetToken(TOKEN_TYPE);
			// Without a level-up token, the post carries no token id and no reward is requested.
			var content = new SocialPublishData(SocialPublishData.ShareType.LEVEL_UP, new string[] { _level.ToString() },
				token != null ? token.tokenId : null);
			SocialApi.PublishToAll(content,
				(SocialApi.SocialID id, bool result) =>
				{
					// The reward is requested once for each network that succeeded, with that
					// network's owner data.
					if (result && token != null)
						Social.PublishUtil.RequestReward(token.tokenId, "1", SocialApi.InstanceOf(id).GetOwnerUserData());
				},
				() => Destroy());
		}
	}
}
