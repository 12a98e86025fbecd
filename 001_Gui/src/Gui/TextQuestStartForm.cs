/*
 * Shows an offered text quest with its description, energy cost, duration and reward, and sends
 * the start request. OnUpdateData takes the cost and duration from the quest's prototype and falls
 * back to the unknown text when there is none. Pressing start sends tquest.start with the quest id
 * and closes the form without waiting for the answer.
 */
using Common;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	/// <summary>
	/// Offer of the text quest: what it is about, what it costs in energy, how long it takes and
	/// what it gives. Starting it is up to the server, which may ask for more energy instead.
	/// </summary>
	public sealed class TextQuestStartForm : TextQuestForm
	{
		[BindWidget("label_title")]
		private TextWidget _title;

		[BindWidget("label_text")]
		private TextWidget _text;

		[BindWidget("label_info")]
		private TextWidget _info;

		[BindWidget("label_reward")]
		private HintedTextWidget _reward;

		[BindWidget("button_start")]
		private ButtonWidget _startButton;

		[BindWidget("button_close")]
		private ButtonWidget _closeButton;

		public static TextQuestStartForm Spawn()
		{
			return Widget.Spawn<TextQuestStartForm>();
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("TextQuest/TextQuestStartForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_startButton != null)
				_startButton.pressed += _OnStart;
			if (_closeButton != null)
				_closeButton.pressed += b => Destroy();
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();

			TextQuestData quest = GetQuest();
			if (quest == null)
				return;
			TextQuestProto proto = quest.proto();
			if (_title != null)
				_title.TextId = quest.name;
			if (_text != null)
				_text.TextId = quest.desc;
			if (_info != null)
			{
				// The two lines are joined with <br>. The 1000L factor keeps the product a long,
				// so a duration of 3600 becomes 3600000 for MakeTimeDiff without int overflow on
				// large values.
				_info.Text = proto == null ? TextManager.Singleton.GetText(TEXT_ID_UNKNOWN) :
					TextManager.Singleton.ParseAndFormat("QUEST_NEED",
						proto.reqEnergyValue + GameRender.GetCurrencyIcon(GameRender.CurrencyType.ENERGY, GameRender.IconSize.MEDIUM))
					+ "<br>" + TextManager.Singleton.ParseAndFormat("TQUEST_DURATION", TextHelper.MakeTimeDiff(proto.duration * 1000L, true, true));
			}
			if (_reward != null)
			{
				_reward.Text = quest.reward2str(true, true, GameRender.IconSize.MEDIUM, false);
				_reward.setItems(quest.getRewardItems());
			}
		}

		private void _OnStart(ButtonWidget button)
		{
			TextQuestData quest = GetQuest();
			if (quest != null)
			{
				var request = new TextQuestStartRequestProtocolModel();
				request.id = quest.qid;
				GameCore.NetworkClient.SendQuery("tquest.start", request, true);
			}
			// The form closes even when there is no quest, and then nothing is sent.
			Destroy();
		}
	}
}
