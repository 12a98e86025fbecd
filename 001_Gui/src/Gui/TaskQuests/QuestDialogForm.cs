/*
 * Shows a task quest's story dialog one phrase at a time, then ends it with a button that starts,
 * finishes or cancels the quest on the server. show replaces any open instance and spawns the form
 * for quests that are not accepted, finished or failed. Init fills the substitution table and
 * calls StartDialog, which picks the text for the status, splits it into speaker/phrase pairs with
 * ParseDialogText and shows the first pair through NextPhrase. Every press of the current OK
 * button, and Escape on Story quests, goes through AcceptCurrent. AcceptCurrent advances phrases
 * while _phase is PHASE_DIALOG. After FinishDialog has moved the form to PHASE_COMPLETE, it sends
 * the query matching the status and closes. The form also closes itself when a data update shows
 * the quest has left the quest list.
 */
using Common;

using System;
using System.Collections.Generic;
using System.Diagnostics;

using Audio;
using static GameCore;
using GameUtils;

using Logic;
using Logic.ProtocolModels;

namespace Gui.TaskQuests
{
    public class QuestDialogForm : DialogForm, IFancyForm
    {
        private const float BOTTOM_TEXT_SPACING = 20f;

        /// <summary>
        /// _phase starts at -1, becomes PHASE_DIALOG in StartDialog and PHASE_COMPLETE once the
        /// last phrase is shown; AcceptCurrent does nothing while it is still -1.
        /// </summary>
        private const int PHASE_DIALOG = 1;
        private const int PHASE_COMPLETE = 2;

        /// <summary>
        /// Labels for SetStateByLabel: STATE_NEXT and STATE_ONE both show only the Next button,
        /// STATE_THREE shows Accept and Cancel instead.
        /// </summary>
        private static readonly string STATE_ONE = "one_button";
        private static readonly string STATE_THREE = "three_buttons";
        private static readonly string STATE_NEXT = "button_next";

        /// <summary>
        /// A speaker tag in localized dialog text is SEPARATOR_START, an optional avatar short
        /// name, then SEPARATOR_END, e.g. "[-a]" or "[-]"; the phrase runs until the next tag or
        /// the end of the text.
        /// </summary>
        private static readonly string SEPARATOR_START = "[-";
        private static readonly string SEPARATOR_END = "]";

		/// <summary>
		/// Appear and conceal differ only in kick direction; both pass 0.5 and 1 and forward the
		/// caller's callback to the effect.
		/// </summary>
		System.Action<System.Action> IFancyForm.CreateAppearEffect()
        {
            return (Action callback) => { Fx_KickIn(0.5f, 1f, callback); };
        }

        System.Action<System.Action> IFancyForm.CreateConcealEffect()
        {
            return (Action callback) => { Fx_KickOut(0.5f, 1f, callback); };
        }

        [BindWidget("label_text")]
        private HintedTextWidget _textLabel;
		
		[BindWidget("text_container")]
		private Widget _textContainer;
		
		[BindWidget("switch_avatars")]
		private SwitchWidget _switchAvatars;
		
		[BindWidget("button_next")]
		private ButtonWidget _btnNext;

		[BindWidget("button_accept")]
		private ButtonWidget _btnAccept;

		[BindWidget("button_cancel")]
		private ButtonWidget _btnCancel;

		/// <summary>
		/// Not bound by the prototype: SetStateByLabel points it at _btnNext or _btnAccept, so it
		/// stays null until the first SetStateByLabel call and then names whichever of the two that
		/// call made the confirm button.
		/// </summary>
		private ButtonWidget _btnOk;

        [BindWidget("@close_button")]
        private CloseButtonWidget _btnClose;

        [BindWidget("label_quest_name")]
        private TextWidget _lblQuestName;

        private int _phase = -1;

        private TaskQuestData _data;

        private QuestAvatar _avatar;

        /// <summary>
        /// ParseDialogText fills _dialogAvatars and _dialogParts in pairs and NextPhrase dequeues
        /// them together, so their counts stay equal; NextPhrase tolerates null avatar entries.
        /// </summary>
        private Queue<QuestAvatar> _dialogAvatars;

        private Queue<string> _dialogParts;

        /// <summary>
        /// Substitutions keyed by a small integer, resolved through _TextContext by
        /// QuestAnswer.OnContextParam when the label renders text; keys used here are 0 for the
        /// hero, 1 for the current speaker, 9 for the reward text and 10 for the quest duration.
        /// </summary>
        private Dictionary<int, BattleQuestForm.Substitution> _subs;

        public QuestDialogForm()
        {
        }

        /// <summary>
        /// The as cast turns any result that is not a QuestDialogForm into null, so callers get
        /// null when no dialog is open.
        /// </summary>
        public static QuestDialogForm Instance()
        {
            return Form.Query(delegate (Form form)
                {
                    return form is QuestDialogForm;
                }) as QuestDialogForm;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("TaskQuests/QuestDialogForm");
        }

        /// <summary>
        /// Handlers and collections are created after the base has built the bound widgets, so Init
        /// can rely on them; all three buttons share ButtonHandler, which tells them apart by
        /// reference.
        /// </summary>
        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _btnNext.pressed += ButtonHandler;
            _btnAccept.pressed += ButtonHandler;
            _btnCancel.pressed += ButtonHandler;
            _dialogAvatars = new Queue<QuestAvatar>();
            _dialogParts = new Queue<string>();
            _subs = new Dictionary<int, BattleQuestForm.Substitution>();
        }

        /// <summary>
        /// Removes the DATA_UPDATED listener that Init added; _data is still null if the form is
        /// destroyed before Init ran.
        /// </summary>
        protected override void _OnDestroy()
        {
			if (_data != null)
			{
				_data.removeEventListener(GameEvent.DATA_UPDATED, _onDataChanged);
			}

            base._OnDestroy();
        }

        /// <summary>
        /// Escape on a Story quest acts like pressing OK (next phrase or final confirm) instead of
        /// the base escape handling; this reads _data, so it relies on Init having run.
        /// </summary>
        protected override void OnEscape()
        {
			TaskQuestProto proto = _data.getPrototype();
			if (proto != null && proto.type == "Story")
			{
				AcceptCurrent();
			} else
			{
				base.OnEscape ();
			}
        }
        private void _TextContext(string theName, ref string theValue, ref bool theResult)
        {
            QuestAnswer.OnContextParam(_subs, theName, ref theValue, ref theResult);
        }

        /// <summary>
        /// Any open dialog is destroyed first, even when the new status gets no dialog; only
        /// NOT_ACCEPTED, FINISHED and FAILED quests lead to a new one.
        /// </summary>
        public static void show(TaskQuestData data)
		{
			QuestDialogForm form = Instance();
			if (form != null)
			{
				form.Destroy();
			}

			TaskQuestData.Status sts = data.status;
			if (sts == TaskQuestData.Status.NOT_ACCEPTED || sts == TaskQuestData.Status.FINISHED || sts == TaskQuestData.Status.FAILED)
			{
				// A FINISHED quest with max 0 is sent aquest.finish straight away and no dialog is
				// spawned.
				if (sts == TaskQuestData.Status.FINISHED &&
				    data.max == 0)
				{
					var model = new TaskQuestFinishRequestProtocolModel();
					model.id = data.qid;
					NetworkClient.SendQuery("aquest.finish", model, true, 15d);
					return;
				}

				form = Widget.Spawn<QuestDialogForm>();
				form.Init(data);
			}
		}
		
		/// <summary>
		/// Registers for DATA_UPDATED so _onDataChanged can close the form, seeds substitutions 0,
		/// 9 and 10 before any text is set, then starts the dialog; getAvatar is called on the
		/// prototype without a null check.
		/// </summary>
		private void Init(TaskQuestData data)
        {
            _data = data;
            _data.addEventListener(GameEvent.DATA_UPDATED, _onDataChanged);
            TaskQuestProto proto = data.getPrototype();
            _avatar = proto.getAvatar();
			HeroData hero = GameData.hero;
			Subs(0, hero.name, hero.sex, hero.classID);
            Subs(9, _data.buildRewardText(GameRender.IconSize.BIG, 16777215));
			Subs(10, Common.TextHelper.MakeTimeDiff(_data.getPrototype().duration * 1000L));

            // Only Daily quests keep the close button; for other types it is hidden and the title
            // label widens by its width to take the freed space.
            if (_data.getPrototype().type != "Daily")
            {
                _btnClose.Visible = false;
                _lblQuestName.Width += _btnClose.Width;
            }

            _lblQuestName.Text = TextManager.Singleton.GetText(_data.getPrototype().name);
            StartDialog();
        }

        /// <summary>
        /// Looks the quest up by questId in the current quest list and closes the form when it is
        /// gone; returns true only in that case.
        /// </summary>
        private bool _onDataChanged(Event evt)
        {
            var quests = GameData.taskQuestList.value;
            var quest = quests.Find(q => q.questId == _data.questId);

            if (quest == null)
            {
                Destroy();
                return true;
            }

            return false;
        }

        /// <summary>
        /// SetStateByLabel has to come before _btnOk.Text below, because it is what assigns _btnOk.
        /// With a null prototype the form stays in the dialog phase with no text set.
        /// </summary>
        private void StartDialog()
        {
            _phase = PHASE_DIALOG;
            SetStateByLabel(STATE_NEXT);
            string dialogText = null;

            TaskQuestProto proto = _data.getPrototype();
            if (proto == null)
			{
                return;
            }

            // Any other status leaves dialogText null, so nothing is parsed or shown.
            switch (_data.status)
            {
                case TaskQuestData.Status.NOT_ACCEPTED:
                    dialogText = proto.textStart;
                    break;

                case TaskQuestData.Status.FINISHED:
                    dialogText = proto.textSuccess;
                    break;

                case TaskQuestData.Status.FAILED:
                    dialogText = proto.textFailed;
                    break;
				
            }

            _btnOk.Text = TextManager.Singleton.GetText("TASK_QUEST_DIALOG_OK_LABEL");

            // Daily quests without their own finished or failed text fall back to shared text
            // keys.
            if (string.IsNullOrEmpty(dialogText) && proto.type == "Daily")
            {
                switch (_data.status)
                {
                    case TaskQuestData.Status.FINISHED:
                        dialogText = "TASK_QUEST_DAILY_FINISHED";
                        break;

                    case TaskQuestData.Status.FAILED:
                        dialogText = "TASK_QUEST_DAILY_FAILED";
                        break;
                }
            }

            // NextPhrase shows the first phrase; when the text has only one phrase, that same call
            // also finishes the dialog.
            if (dialogText != null)
            {
                ParseDialogText(dialogText);
                NextPhrase();
            }
        }

        /// <summary>
        /// Splits the localized text into speaker/phrase pairs. Text before the first tag becomes
        /// one phrase spoken by the prototype's avatar, prefixed with &lt;br&gt;. Example:
        /// "[-a]Hi[-]Bye" gives the avatar with short name a saying "Hi", then _avatar, chosen by
        /// the empty name, saying "Bye".
        /// </summary>
        private void ParseDialogText(string dialogText)
        {
            _dialogAvatars.Clear();
            _dialogParts.Clear();

            int pos = 0;
            dialogText = TextManager.Singleton.GetText(dialogText);
            if (dialogText.IndexOf(SEPARATOR_START) != 0) // Если квест не символ-диалог, тогда парсить отдельно
            {
                // endPos is the first tag or the end of the text, so untagged text becomes a
                // single phrase.
                var endPos = dialogText.IndexOf(SEPARATOR_START);
                if (endPos == -1)
                {
                    endPos = dialogText.Length;
                }

                _dialogAvatars.Enqueue(_data.getPrototype().getAvatar());
                string part = dialogText.Substring(pos, endPos - pos);
                _dialogParts.Enqueue("<br>" + part);
                pos = endPos;
            }

            // Each pass consumes one tag and the text up to the next tag, moving pos to that tag
            // or to the end of the text, which ends the loop.
            while (pos != dialogText.Length)
            {
                QuestAvatar avatar = null;
                string dialogPart = null;
                int tagStart;
                if (pos == 0 && dialogText.IndexOf(SEPARATOR_START) != 0) //Находит ли разделитель в начале текста
                {
                    avatar = _avatar;
                    tagStart = -1;
                }
                else
                {
                    // pos moves onto the next SEPARATOR_START and tagStart onto the SEPARATOR_END
                    // after it; the phrase begins one character past tagStart.
                    pos = dialogText.IndexOf(SEPARATOR_START, pos);
                    tagStart = dialogText.IndexOf(SEPARATOR_END, pos);
                    if (tagStart == (pos + SEPARATOR_START.Length))
                    {
                        avatar = _avatar;
                    }
                    else
                    {
                        // The name is the text between the markers: for "[-a]" at pos 0, tagStart
                        // is 3 and length is 3 - 2 = 1.
                        var length = tagStart - (pos + SEPARATOR_START.Length);
                        var avatarName = dialogText.Substring(pos + SEPARATOR_START.Length, length);
                        avatar = GameData.getQuestAvatarByShortName(avatarName);
                    }
                }

                var endPos = dialogText.IndexOf(SEPARATOR_START, tagStart);
                if (endPos == -1)
                {
                    endPos = dialogText.Length;
                }

                // tagStart + 1 skips the closing marker: for "[-a]Hi" the phrase starts at 4,
                // endPos is 6, so the length is 2.
                dialogPart = dialogText.Substring(tagStart + 1, endPos - (tagStart + 1));
                if (tagStart == -1)
                {
                    dialogPart = "<br>" + dialogPart;
                }

                _dialogParts.Enqueue(dialogPart);
                _dialogAvatars.Enqueue(avatar);
                pos = endPos;
            }
        }

        /// <summary>
        /// Shows the next phrase, prefixed with the speaker's bold localized name when there is a
        /// speaker, and updates substitution 1 and the avatar image to match. On the last phrase it
        /// appends goal, time-limit and reward lines as the status requires and switches to
        /// PHASE_COMPLETE. With nothing queued, text stays null and is still passed to the label.
        /// </summary>
        private void NextPhrase()
        {
            string text = null;

            if (_dialogParts != null && _dialogParts.Count > 0)
            {
                // Dequeued together with the phrase below so each avatar stays paired with its own
                // phrase.
                var avatar = _dialogAvatars.Dequeue();
                if (avatar != null)
                {
                    string name = TextManager.Singleton.GetText(avatar.name);
                    text = FormattedText.getBold(name) + ": ";
					Subs(1, avatar.name);
                    SetAvatar(avatar.image);
                }

				text += _dialogParts.Dequeue();
				
                if (_dialogParts.Count == 0)
                {
					string str = string.Empty;

					TaskQuestProto proto = _data.getPrototype();
                    if (_data.status == TaskQuestData.Status.NOT_ACCEPTED)
					{
						// The goal count is shown only when it is above 1; e.g. a goal of 5
						// appends the goal text followed by ": 5".
						if (_data.max > 1)
						{
							string msg = TextManager.Singleton.ParseAndFormat(proto.textGoal);
							msg = msg + ": " + _data.max;
							str = str + "<br>" + FormattedText.getColored(msg, 255u);
						}
						if (proto.duration > 0)
						{
                            str = str + "<br>" + TextManager.Singleton.ParseAndFormat("TASK_QUEST_DIALOGUE_TIME", new object[] { TextHelper.MakeTimeDiff(Utils.truncateTime(proto.duration) * 1000L) });
                        }
					}

					// The reward is listed for NOT_ACCEPTED quests and for FINISHED quests that
					// carry a reward; the reward items go to the label even when the reward text
					// is empty.
					if ((_data.reward != null && _data.status == TaskQuestData.Status.FINISHED) || _data.status == TaskQuestData.Status.NOT_ACCEPTED)
					{
						string rewardText = _data.buildRewardText(GameRender.IconSize.BIG, 16777215);
						if (!string.IsNullOrEmpty(rewardText))
						{
							str += "<br><br>" + TextManager.Singleton.GetText("QUEST_REWARD") + " " + rewardText;
						}
						_textLabel.setItems(_data.getRewardItems());
					}

					if (!string.IsNullOrEmpty(str))
					{
						text = text + "<br>" + str;
					}
					
					FinishDialog();
                }
            }

            SetTextWithSubstitution(text);
        }

        /// <summary>
        /// Sets up the final buttons: normally one OK button, but Accept plus Cancel for a
        /// cancellable Daily quest that is not yet accepted. The caption follows the status, and
        /// for FINISHED so does the click sound.
        /// </summary>
        private void FinishDialog()
        {
            _phase = PHASE_COMPLETE;

            string buttonText = string.Empty;

            SetStateByLabel(STATE_ONE);
            _btnOk.soundRndType = SoundManager.RndSoundType.ButtonClick;

			TaskQuestProto proto = _data.getPrototype();
            switch (_data.status)
            {
                case TaskQuestData.Status.NOT_ACCEPTED:
					if (proto.canCancel && proto.type == "Daily")
					{
						SetStateByLabel(STATE_THREE);
					}
					buttonText = "TASK_QUEST_ACCEPT_OK_LABEL";
                    break;

                case TaskQuestData.Status.FINISHED:
                    buttonText = "TASK_QUEST_FINISH_OK_LABEL";
                    _btnOk.soundRndType = SoundManager.RndSoundType.ChestOpen;
                    break;

                case TaskQuestData.Status.FAILED:
                    buttonText = "TASK_QUEST_FAIL_OK_LABEL";
                    break;
            }

            // _btnOk is read only here, after the state switch above, so the caption lands on the
            // button that is actually visible.
            _btnOk.Text = TextManager.Singleton.GetText(buttonText);
        }
		
		private void Subs(int type, string name)
		{
			Subs(type, name, -1, -1);
		}

		/// <summary>
		/// Creates the entry for a key on first use and otherwise overwrites all three fields in
		/// place, so the latest call wins; the two-argument overload stores -1 for sex and class.
		/// </summary>
		private void Subs(int type, string name, int sex, int classId)
        {
            BattleQuestForm.Substitution item = null;
            if (!_subs.TryGetValue(type, out item) || item == null)
			{
                item = new BattleQuestForm.Substitution();
                _subs.Add(type, item);
            }
            item.name = name;
			item.sex = sex;
			item.classId = classId;
        }

        /// <summary>
        /// The context must be set before Text so placeholders resolve against _subs. The label is
        /// then sized to its measured height at its current width, and the container is given the
        /// same height so the layout fits the text.
        /// </summary>
        private void SetTextWithSubstitution(string dialogText)
        {
            if (_textLabel != null)
            {
                _textLabel.Context = new Common.ContextKeyResolver(_TextContext);
                _textLabel.Text = dialogText;
                float height = _textLabel.GetActualSize((int)_textLabel.Width).Height;
                _textLabel.Height = height;
				if (_textContainer != null)
				{
					_textContainer.Height = height;
				}
                InvalidateView();
            }
        }

        /// <summary>
        /// Does nothing when the switch has no child for the image, so the previous avatar stays.
        /// If the now-visible child is itself a switch, it selects the variant for the hero's class
        /// label, or logs an error when there is none.
        /// </summary>
        private void SetAvatar(string image)
        {
            if (_switchAvatars.Constains(image))
            {
                _switchAvatars.Switch(image);
                var child = _switchAvatars.ChildList.Find(widget => widget.Visible == true);
                if (child != null && child is SwitchWidget)
                {
                    var classSwitch = child as SwitchWidget;
                    if (classSwitch.Constains(GameData.heroClass.label))
                        classSwitch.Switch(GameData.heroClass.label);
                    else
                        Log.e("[QuestDialogForm::SetAvatar] Avatar could not be displayed: Hero Class label is unknown [" + GameData.heroClass.label + "]");
                }
            }
        }

        /// <summary>
        /// Any other label changes nothing, and _btnOk keeps its previous value.
        /// </summary>
        private void SetStateByLabel(string label)
        {
            if (label == STATE_NEXT || label == STATE_ONE)
            {
                _btnNext.Visible = true;
                _btnAccept.Visible = false;
                _btnCancel.Visible = false;
                _btnOk = _btnNext;
            }
            else if (label == STATE_THREE)
            {
                _btnNext.Visible = false;
                _btnAccept.Visible = true;
                _btnCancel.Visible = true;
                _btnOk = _btnAccept;
            }
        }

        /// <summary>
        /// While phrases remain this only advances to the next one. Once the dialog is complete, it
        /// sends the request for the status (start, finish or cancel) and closes.
        /// </summary>
        private void AcceptCurrent()
        {
            if (_phase == PHASE_COMPLETE)
			{
				string query = null;
				AbstractData model = null;
				switch (_data.status)
				{
					case TaskQuestData.Status.NOT_ACCEPTED:
						query = "aquest.start";
						model = new TaskQuestStartRequestProtocolModel {id = _data.qid};
                        break;
					
					case TaskQuestData.Status.FINISHED:
						query = "aquest.finish";
						model = new TaskQuestFinishRequestProtocolModel {id = _data.qid};
                        break;
					
					case TaskQuestData.Status.FAILED:
						query = "aquest.cancel";
						model = new TaskQuestCancelRequestProtocolModel {id = _data.qid};
                        break;
					
				}
                
				// A status outside the three cases sends nothing, but the form is still closed.
				if (model != null)
				{
					NetworkClient.SendQuery(query, model, true, 15d);
				}
				
				Destroy();
			}
			else if (_phase == PHASE_DIALOG)
			{
				NextPhrase();
			}
        }

        /// <summary>
        /// _btnOk is compared by reference, so whichever of Next or Accept is current confirms.
        /// Cancel is visible only in the three-button state and acts only after the dialog is
        /// complete, asking for confirmation first.
        /// </summary>
        private void ButtonHandler(ButtonWidget button)
        {
            if (button == _btnOk)
            {
                AcceptCurrent();
            }
			else if (button == _btnCancel)
			{
				if (_phase == PHASE_COMPLETE)
				{
					var confirmDialog = ConfirmDialogForm.Show();
					if (confirmDialog != null)
					{
						confirmDialog.setTitleText("WARNING_TITLE");
						confirmDialog.setMessageText("TASK_QUEST_CANCEL_WARNING", TextManager.Singleton.GetText(_data.getPrototype().name));
						confirmDialog.setOKText("TASK_QUEST_CANCEL_WARNING_BTN");
						confirmDialog.setCancelText("LABEL_NO");
						// When the argument is true the cancel request is sent and the form
						// closes; otherwise the dialog stays open.
						confirmDialog.dialogResultAction += delegate(bool cancel) 
						{
							if (cancel)
							{
								var model = new TaskQuestCancelRequestProtocolModel();
								model.id = _data.qid;
								NetworkClient.SendQuery("aquest.cancel", model);
								Destroy();
							}
						};
                    }
				}
			}
        }
    }
}
