/*
 * Shows the finished quest's title and reward and ends the quest with one of two buttons. OK
 * finishes at once with no extra reward. Sharing publishes through PublishToAll first and finishes
 * only in its last callback, adding the share reward if a token was obtained. Either way _Finish
 * sends tquest.finish, plays the reward effects and closes the form.
 */
using Common;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	/// <summary>
	/// The finished text quest and its reward. Taking the reward finishes the quest on the
	/// server; a player who may share can post it first, for a reward of its own.
	/// </summary>
	public sealed class TextQuestResultForm : TextQuestForm
	{
		private const string TOKEN_TYPE = "text_quest";

		[BindWidget("label_title")]
		private TextWidget _title;

		[BindWidget("label_reward")]
		private HintedTextWidget _reward;

		[BindWidget("button_ok")]
		private ButtonWidget _okButton;

		[BindWidget("button_share")]
		private ButtonWidget _shareButton;

		public static TextQuestResultForm Spawn()
		{
			return Widget.Spawn<TextQuestResultForm>();
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("TextQuest/TextQuestResultForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_okButton != null)
				_okButton.pressed += b => _Finish(null);
			if (_shareButton != null)
			{
				// The share handler is attached even while the button is hidden; visibility alone
				// decides whether the player can reach it.
				_shareButton.Visible = GameData.canShareReward(false);
				_shareButton.pressed += _OnShare;
			}
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();
			TextQuestData quest = GetQuest();
			if (quest == null)
				return;
			if (_title != null)
				_title.TextId = quest.name;
			if (_reward != null)
			{
				_reward.Text = quest.reward2str(true, true, GameRender.IconSize.BIG, false);
				_reward.setItems(quest.getRewardItems());
			}
		}

		private void _OnShare(ButtonWidget button)
		{
			TextQuestData quest = GetQuest();
			if (quest == null)
				return;
			// Disabled at once so a second press can't start a second publication while the first
			// is under way.
			button.SetState(ButtonWidget.State.Disabled);
			PartialSessionTokenProtocolModel token = Social.PublishUtil.GetToken(TOKEN_TYPE);
			var content = new SocialPublishData(SocialPublishData.ShareType.FINISHED_THE_TEXT_TASK,
				new string[] { TextManager.Singleton.GetText(quest.name) }, token != null ? token.tokenId : null);
			SocialApi.PublishToAll(content,
				(SocialApi.SocialID id, bool result) =>
				{
					// A reward request for a network is made only when that network reported
					// success and a token exists; without a token the post goes out with a null
					// token id.
					if (result && token != null)
						Social.PublishUtil.RequestReward(token.tokenId, "1", SocialApi.InstanceOf(id).GetOwnerUserData());
				},
				() => _Finish(token != null ? token.reward : null));
		}

		private void _Finish(SharedMessageRewardProtocolModel socialReward)
		{
			TextQuestData quest = GetQuest();
			if (quest != null)
			{
				var request = new TextQuestFinishRequestProtocolModel();
				request.id = quest.qid;
				GameCore.NetworkClient.SendQuery("tquest.finish", request, true);
				RewardEffectsForm.ShowRewardEffects().SetReward(RewardData.CombineReward(quest.reward, socialReward));
			}
			Destroy();
		}
	}
}
