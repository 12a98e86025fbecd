/*
 * Shows the running text quest's name, work description and remaining time, and lets the player
 * give it up. Construction wires the buttons and subscribes to the session's server time event,
 * which refreshes only the time label. Destruction must remove that subscription so a closed form
 * stops receiving ticks. OnUpdateData fills the texts from GetQuest and draws the time once right
 * away, without waiting for the next tick.
 */
using System;
using Common;
using Logic;

namespace Gui
{
	/// <summary>
	/// The text quest while the hero is on it: what he does and the time left. It can be given
	/// up.
	/// </summary>
	public sealed class TextQuestProgressForm : TextQuestForm
	{
		[BindWidget("label_title")]
		private TextWidget _title;

		[BindWidget("label_text")]
		private TextWidget _text;

		[BindWidget("label_time")]
		private TextWidget _time;

		[BindWidget("button_cancel")]
		private ButtonWidget _cancelButton;

		[BindWidget("button_close")]
		private ButtonWidget _closeButton;

		public static TextQuestProgressForm Spawn()
		{
			return Widget.Spawn<TextQuestProgressForm>();
		}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("TextQuest/TextQuestProgressForm");
		}

		protected override void _OnConstructed()
		{
			base._OnConstructed();
			if (_cancelButton != null)
				_cancelButton.pressed += _OnCancel;
			if (_closeButton != null)
				_closeButton.pressed += b => Destroy();
			LogicSession.serverTimeEvent += _OnTime;
		}

		protected override void _OnDestroy()
		{
			LogicSession.serverTimeEvent -= _OnTime;
			base._OnDestroy();
		}

		public override void OnUpdateData()
		{
			base.OnUpdateData();
			TextQuestData quest = GetQuest();
			if (quest == null)
				return;
			if (_title != null)
				_title.TextId = quest.name;
			if (_text != null)
				_text.TextId = quest.workDesc;
			_OnTime(DateTime.Now);
		}

		/// <summary>
		/// The tick's time argument is ignored; the remaining time is recomputed from the quest's
		/// completion time on each call.
		/// </summary>
		private void _OnTime(DateTime time)
		{
			if (_time != null)
				_time.Text = TextHelper.MakeTimeDiff(TextQuestHelper.ComputeCompleteTime(GetQuest()), true, true);
		}

		private void _OnCancel(ButtonWidget button)
		{
			var confirm = ConfirmDialogForm.Show();
			confirm.setTitleText("WARNING_TITLE");
			confirm.setMessageText("TQUEST_CANCEL_WARNING");
			confirm.setOKText("LABEL_YES");
			confirm.setCancelText("LABEL_NO");
			// Only a true result sends tquest.cancel, with no payload, and closes this form; a
			// false result leaves it open.
			confirm.dialogResultAction += cancel =>
			{
				if (cancel)
				{
					GameCore.NetworkClient.SendQuery("tquest.cancel", null, true);
					Destroy();
				}
			};
		}
	}
}
