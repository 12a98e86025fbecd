/*
 * Quest button that shows a task quest's avatar and controls the button's visibility.
 * setQuestImage moves the notifier onto a new quest, and every change to that quest runs
 * onQuestChange, which may hide the button. A press, real or through DoClick, opens the quest
 * dialog if its dialog is active and then raises Click. On destroy it stops listening and drops
 * all Click handlers.
 */
using System;
using UnityEngine;
using Logic;

namespace Gui.TaskQuests
{
    [TypeName("quest_button")]
    public class QuestButtonWidget : Widget
    {
        [BindWidget("place")]
        private SwitchWidget place = null;

        [BindWidget("command_button")]
        private ButtonWidget button = null;

        public event Action<QuestButtonWidget> Click;

        public TaskQuestData questData
        {
            get;
            protected set;
        }

        protected bool questFinished = false;
        protected AbstractDataChangeNotifier _dataNotifier = new AbstractDataChangeNotifier();

        #region Construct
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("TaskQuests/QuestButtonWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            button.pressed += click;
        }

        public void DoClick()
        {
            click(button);
        }

        private void click(ButtonWidget obj)
        {
            // The dialog opens only when a QuestManager exists; Click is raised either way.
            if(questData != null && questData.dialogActive)
            {
                if(QuestManager.instance != null)
                {
                    QuestManager.instance.showQuestDialogDelayed(questData, false);
                }
            }

            if(Click != null)
            {
                Click(this);
            }
        }
        #endregion

        #region Apply
        public void setQuestImage(TaskQuestData data, bool update)
        {
            // The old quest is unregistered before the new one, so the button follows at most one
            // quest.
            if(questData != null)
            {
                _dataNotifier.removeDataToListen(questData);
            }

            questData = data;
            questFinished = false;
            // questFinished is reset for the new quest; with update false, visibility waits for
            // the next change.
            _dataNotifier.addDataToListen(questData, onQuestChange, false);

            if(update)
            {
                onUpdateQuest();
            }
        }

        protected void onUpdateQuest()
        {
            this.Visible = QuestManager.isTaskQuestVisible(questData);
        }

        private bool onQuestChange(Logic.Event evt)
        {
            if(questData != null)
            {
                // Hides while the quest is in progress with zero progress, and on any change after
                // FINISHED was seen; the first FINISHED change still goes through onUpdateQuest.
                // Returns true only in the hiding cases.
                if(questFinished || (questData.progress == 0 && questData.status == TaskQuestData.Status.IN_PROGRESS))
                {
                    this.Visible = false;
                    return true;
                }

                if(questData.status == TaskQuestData.Status.FINISHED)
                {
                    questFinished = true;
                }

                onUpdateQuest();
            }

            return false;
        }

        public void addAvatar()
        {
            if(questData != null && place != null)
            {
                Logic.QuestAvatar avatar = questData.getPrototype().getAvatar();
                string name = avatar.image;

                // Some avatar ids are swapped before use: q21 becomes a per-style id for the
                // player's class, with other styles keeping q21, and q2 becomes q1.
                if(avatar.image == "q21")
                {
                    switch(GameData.heroClass.style)
                    {
                        case HeroStyle.Karaoke:
                            name = "q3";
                            break;
                        case HeroStyle.Club:
                            name = "q4";
                            break;
                        case HeroStyle.Rock:
                            name = "q5";
                            break;
                        case HeroStyle.Urban:
                            name = "q6";
                            break;
                    }
                }
                else if(avatar.image == "q2")
                {
                    name = "q1";
                }

                // Clears the old placeholder before switching, so no earlier avatar image is left
                // behind.
                clearAvatar();
                place.Switch(name);

                if(place.FirstActiveChild != null)
                {
                    // The avatar image takes its id and size from the active placeholder child and
                    // is attached inside it.
                    var ava = Spawn<ImageWidget>();
                    ava.ImageId = place.FirstActiveChild.Name;
                    ava.Size = place.FirstActiveChild.Size;
                    ava.AttachTo(place.FirstActiveChild);
                }

                place.Visible = true;
            }
        }

        public void clearAvatar()
        {
            if(place != null)
            {
                place.Visible = false;

                if(place.FirstActiveChild != null)
                {
                    place.FirstActiveChild.DestroyChilds();
                }
            }
        }
        #endregion

        #region Destroy
        protected override void _OnDestroy()
        {
            if(questData != null)
            {
                _dataNotifier.removeDataToListen(questData);
            }

            // Dropping Click handlers releases any subscribers still held by this button.
            Click = null;
            base._OnDestroy();
        }
        #endregion
    }
}
