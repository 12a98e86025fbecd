/*
 * Shows the details of one task quest: avatar, talk text, goal with progress and a status mark,
 * time left and reward. Depending on the quest it also shows an ad button and a decline button.
 * show closes any open instance and spawns a new one. Init fills the widgets and substitutions,
 * then runs UpdateText, UpdateTime, UpdateStatus and UpdateSize in that order, so the layout is
 * measured after all text is in place. Talk text resolves placeholders from _subs through
 * _TextContext.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Logic;
using Logic.ProtocolModels;

using Common;
using static GameCore;
using GameUtils;

namespace Gui.TaskQuests
{
	public class TaskQuestForm : DialogForm
	{
		/// <summary>
		/// Margin kept around the talk text: UpdateSize grows the bubble when the measured text
		/// plus this value exceeds the label height.
		/// </summary>
		private const int TALK_LABEL_HEIGHT_DELTA = 40;

		[BindWidget("root")]
		private Widget _root;

        [BindWidget("button_close")]
        private ButtonWidget _btnClose;

		[BindWidget("label_title")]
		private TextWidget _lblTitle;

		[BindWidget("place")]
		private SwitchWidget _imgAvatar;
		
		[BindWidget("image_talk")]
		private ImageWidget _imgTalk;

		[BindWidget("label_talk")]
		private TextWidget _lblTalk;

		[BindWidget("goal_root")]
		private Widget _goalRoot;

		[BindWidget("label_goal_amount")]
		private TextWidget _lblGoalAmount;

		[BindWidget("label_goal_task")]
		private TextWidget _lblGoalTask;

		[BindWidget("image_goal_check")]
		private ImageWidget _imgGoalCheck;

		[BindWidget("image_goal_cross")]
		private ImageWidget _imgGoalCross;

		[BindWidget("label_time")]
		private TextWidget _lblTime;

        [BindWidget("reward_area")]
        private HintedTextWidget _lblReward;

        [BindWidget("watch_unity_ad")]
        private ButtonWidget _watchUnityAd;

        [BindWidget("button_cancel")]
        private ButtonWidget _declineBtn;

        private TaskQuestData _data;
		
		private Dictionary<int, BattleQuestForm.Substitution> _subs;

		public TaskQuestForm()
		{
		}

        public static TaskQuestForm Instance()
        {
            return Form.Query(delegate (Form form)
            {
                return form is TaskQuestForm;
            }) as TaskQuestForm;
        }

        protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();

			ApplyProto("TaskQuests/TaskQuestForm");
		}

		/// <summary>
		/// The watch and decline buttons start hidden; Init shows them per quest.
		/// </summary>
		protected override void _OnConstructed()
		{
			base._OnConstructed();

            _watchUnityAd.pressed += _OnWatchClick;
            _declineBtn.pressed += _OnQuestDecline;

			_subs = new Dictionary<int, BattleQuestForm.Substitution>();

            _btnClose.pressed += ButtonHandler;
		}

		/// <summary>
		/// Shows an ad through the global UnityAd and closes this form right away.
		/// </summary>
		private void _OnWatchClick(ButtonWidget w)
        {
            global::UnityAd.Show();
            Destroy();
        }

        /// <summary>
        /// Asks for confirmation first. When the player confirms, it sends aquest.cancel and
        /// closes; for quest 113 it also fires a statistics event.
        /// </summary>
        private void _OnQuestDecline(ButtonWidget w)
        {
            if (_data != null)
            {
                var confirmDialog = ConfirmDialogForm.Show();
                if (confirmDialog != null)
                {
                    confirmDialog.setTitleText("WARNING_TITLE");
                    confirmDialog.setMessageText("TASK_QUEST_CANCEL_WARNING", TextManager.Singleton.GetText(_data.getPrototype().name));
                    confirmDialog.setOKText("TASK_QUEST_CANCEL_WARNING_BTN");
                    confirmDialog.setCancelText("LABEL_NO");
                    confirmDialog.dialogResultAction += delegate(bool cancel)
                    {
                        if (cancel)
                        {
                            var model = new TaskQuestCancelRequestProtocolModel();
                            model.id = _data.qid;
                            NetworkClient.SendQuery("aquest.cancel", model);

                            if(_data.qid == 113)
                                Statistics.GlobalLogEvent.fireEvent("unityAdQuestDecline");

                            Destroy();
                        }
                    };
                }
            }
        }

		public static void show(TaskQuestData data)
        {
            TaskQuestForm form = Instance();
			if (form != null)
			{
				form.Destroy();
			}

			form = Widget.Spawn<TaskQuestForm>();
			form.Init(data);
		}

		/// <summary>
		/// A null prototype skips goal, avatar, title, substitutions 1 and 10, and leaves progress
		/// empty; reward, time and status are still set. The ad button is shown only for prototype
		/// id 113, and the decline button only for Daily quests.
		/// </summary>
		private void Init(TaskQuestData data)
        {
            _data = data;
			TaskQuestProto proto = _data.getPrototype();
            _watchUnityAd.Visible = false;
            _declineBtn.Visible = false;

			if (proto != null)
			{
                if(proto.getId() == 113)
                {
                    _watchUnityAd.Visible = true;
                }

                if (proto.type == "Daily")
                {
                    _declineBtn.Visible = true;
                }

                SetGoal(proto);
				SetAvatar(proto.getAvatar().image);
			}

			Subs(0, GameData.hero.name, GameData.hero.sex, GameData.hero.classID);
			Subs(9, _data.buildRewardText(GameRender.IconSize.BIG, 16777215));
			// proto-dependent values are set only when the prototype exists.
			if (proto != null)
			{
				Subs(1, proto.getAvatar().name);
				Subs(10, Common.TextHelper.MakeTimeDiff(proto.duration * 1000L));

	            _lblTitle.Text = TextManager.Singleton.GetText(proto.name);
			}
            // The time label is visible only when the quest has an expiry; UpdateSize shrinks the
            // form when it is hidden.
            _lblTime.Visible = (_data.expiredTime > 0);
			_lblReward.Text = _data.buildRewardText(GameRender.IconSize.BIG, 16777215);
			_lblReward.setItems(_data.getRewardItems());
			
			string progress = string.Empty;
			// Talk text uses textProgress when TextManager.IsText accepts it; Daily quests without
			// one fall back to their start text.
			if (proto != null && TextManager.Singleton.IsText(proto.textProgress))
			{
				progress = proto.textProgress;
			} else 
			if (proto != null && proto.type == "Daily")
			{
				progress = proto.textStart;
			}
			
            UpdateText(progress);
			UpdateTime(GameCore.LogicSession.serverTimeL);
            UpdateStatus();
            UpdateSize();
        }

		private void SetGoal(TaskQuestProto proto)
        {
            string goalText = TextManager.Singleton.ParseAndFormat(proto.textGoal);
            _lblGoalTask.Text = goalText;
			_lblGoalAmount.Text = _data.progress + "/" + _data.max;
        }
		
		/// <summary>
		/// Image q21 is replaced by one of four images chosen by the hero's style, and q2 by q1;
		/// other names, and styles outside the four, pass through unchanged.
		/// </summary>
		private void SetAvatar(string image)
        {
			string img = image;
			if (img == "q21")
			{
				switch (GameData.heroClass.style)
				{
					case HeroStyle.Karaoke:
						img = "q3";
						break;
					case HeroStyle.Club:
						img = "q4";
						break;
					case HeroStyle.Rock:
						img = "q5";
						break;
					case HeroStyle.Urban:
						img = "q6";
						break;
				}
			} else
			if (img == "q2")
			{
				img = "q1";
			}
			_imgAvatar.Switch(img);
        }

		private void UpdateText(string progress)
        {
            string text = TextManager.Singleton.GetText(progress);
			_lblTalk.Context = new Common.ContextKeyResolver(_TextContext);
			// Line breaks become spaces so the talk text flows as one paragraph in the bubble.
			text = text.Replace("<br>", " ");
			_lblTalk.Text = text;
        }

		/// <summary>
		/// Only IN_PROGRESS quests update the label. expiredTime is scaled by 1000 to match time:
		/// expiredTime 1000 and time 940000 leave 60000 before truncateTime. A negative result
		/// keeps the previous text.
		/// </summary>
		private void UpdateTime(long time)
        {
			if (_data.status == TaskQuestData.Status.IN_PROGRESS)
			{
                long endTimeInMilliSec = Utils.truncateTime(_data.expiredTime * 1000L - time);
                if (endTimeInMilliSec >= 0)
                {
                    _lblTime.Text = TextManager.Singleton.ParseAndFormat("TASK_QUEST_TIME_TO_FINISH", TextHelper.MakeTimeDiff(endTimeInMilliSec, true, false));
                }
			}
        }

        /// <summary>
        /// Only ever turns a mark on; for any other status both marks keep whatever visibility they
        /// had.
        /// </summary>
        private void UpdateStatus()
        {
            if (_data.status == TaskQuestData.Status.FAILED)
            {
                _imgGoalCross.Visible = true;
            }
            else if (_data.status == TaskQuestData.Status.FINISHED)
            {
                _imgGoalCheck.Visible = true;
            }
        }

        /// <summary>
        /// Grows the layout to fit its texts, then shrinks it when the time row is hidden.
        /// UpdateView runs first so the measured size reflects the text just set. Example: talk
        /// text measuring 100 in a label 120 high needs 140, so the bubble and root grow by 20 and
        /// the goal block moves down by 20.
        /// </summary>
        private void UpdateSize()
        {
            float heightDelta = 0f;

            // update contents size
            _lblTalk.UpdateView(true);
            float actualSize = _lblTalk.GetActualSize().Height;
            if (actualSize + TALK_LABEL_HEIGHT_DELTA > _lblTalk.Height)
            {
                heightDelta = actualSize + TALK_LABEL_HEIGHT_DELTA - _lblTalk.Height;
                _imgTalk.Height += heightDelta;
                _root.Height += heightDelta;
                _goalRoot.Y += heightDelta;
            }

            _lblGoalTask.UpdateView(true);

            actualSize = _lblGoalTask.GetActualSize().Height;
            // A goal text taller than its label makes the goal block as tall as the text and grows
            // the root by the difference.
            if (actualSize > _lblGoalTask.Height)
            {
                heightDelta = actualSize - _lblGoalTask.Height;
                _goalRoot.Height = actualSize;
                _root.Height += heightDelta;
            }

            if (!_lblTime.Visible)
            {
                // A hidden time row removes 60 units from the root height.
                _root.Height -= 78 - 18;
            }
        }

		private void Subs(int type, string name)
		{
			Subs(type, name, -1, -1);
		}

		/// <summary>
		/// Creates the entry for a key on first use and otherwise overwrites it in place; the
		/// two-argument overload stores -1 for sex and class.
		/// </summary>
		private void Subs(int type, string name, int sex, int class_id)
        {
            BattleQuestForm.Substitution item = null;
            if (!_subs.TryGetValue(type, out item) || item == null)
			{
                item = new BattleQuestForm.Substitution();
                _subs.Add(type, item);
            }
            item.name = name;
			item.sex = sex;
			item.classId = class_id;
        }

        private void ButtonHandler(ButtonWidget button)
		{
            if (button == _btnClose)
			{
				Destroy();
			}
		}

		/// <summary>
		/// Resolves placeholders in the talk text from _subs via QuestAnswer.OnContextParam.
		/// </summary>
		private void _TextContext(string name, ref string value, ref bool result)
		{
			QuestAnswer.OnContextParam(_subs, name, ref value, ref result);
		}
	}
}
