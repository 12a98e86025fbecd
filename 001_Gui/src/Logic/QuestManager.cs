/*
 * Keeps the client's view of task quests in step with GameData.taskQuestList. It reports when the
 * set of quest ids changes, picks a quest to auto-accept and, on server clock ticks, opens that
 * quest's dialog once the auto-accept delay has passed. While a battle arena or level-up form is
 * open, the dialog waits until that form is destroyed. checkTutorial subscribes to the clock and
 * clear undoes this. Static helpers open or refresh the form named by a quest avatar's screen and
 * place quest buttons on forms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Gui;
using Gui.TaskQuests;
using Gui.Hud;
using Gui.Map;
using Animations;


namespace Logic
{
    public class QuestManager : AbstractData
    {
        /// <summary>
        /// Bit OR'd into the notify flags when the set of quest ids changes.
        /// </summary>
        public const int QUEST_COUNT_CHANGE = 1;

        public static readonly QuestManager instance = new QuestManager();

        public int nextQuestTime;

        /// <summary>
        /// Quest ids recorded by notify, used to detect added or removed quests.
        /// </summary>
        private List<int> taskQuestsIds = new List<int>();
        /// <summary>
        /// serverTimeL, in milliseconds, at which the auto-accept dialog was last shown.
        /// </summary>
        private long autoAcceptShowTime;
        private TaskQuestData autoAcceptQuest;

        private bool notificationOn = true;
        public bool autoAcceptIsOn = false;

        /// <summary>
        /// Milliseconds, compared against serverTimeL. Once ACTIVE_QUEST_LIMIT started quests
        /// exist, no quest is picked for auto-accept.
        /// </summary>
        public const int AUTO_ACCEPT_TIMER = 3000;
        public const int ACTIVE_QUEST_LIMIT = 3;

        /// <summary>
        /// Maps an avatar screen id to a function of (activate, inBattle, doOnActiveForm) that
        /// returns the open form, a newly spawned one, or null.
        /// </summary>
        protected static Dictionary<string, Func<bool, bool, Action, Form>> screenNames;

        /// <summary>
        /// True while a dialog waits for a blocking form to be destroyed; unblocked calls are
        /// ignored until then.
        /// </summary>
        private bool _autoAcceptDelayed = false;

        static QuestManager()
        {
            // Dictionary.Add throws on a repeated key, so each screen id may appear only once.
            Dictionary<string, Func<bool, bool, Action, Form>> dict = new Dictionary<string, Func<bool, bool, Action, Form>>();
            dict.Add(CityButtonsForm.SCREEN_CITY, activateCityButtonsForm);
            dict.Add(StaminaShopForm.SCREEN_ENERGY_SHOP_WND,            activateParametricForm<StaminaShopForm> );
            dict.Add(CityShopForm.SCREEN_SHOP,                          activateParametricForm<CityShopForm> );
            dict.Add(LabForm.SCREEN_LAB,                                activateParametricForm<LabForm> );
            dict.Add(BuffShopForm.SCREEN_STIMULATOR_SHOP_WND,           activateParametricForm<BuffShopForm> );

            screenNames = dict;
        }

        private void init()
        {
            LogicSession.serverTimeEvent += onServerTime;
        }

        public void clear()
        {
            LogicSession.serverTimeEvent -= onServerTime;
            TutorialForm.tutorialFinished -= onTutorialFinished;

            nextQuestTime = 0;
            taskQuestsIds.Clear();
            autoAcceptQuest = null;
            autoAcceptShowTime = 0;
            autoAcceptIsOn = false;
            notificationOn = true; 
        }

        /// <summary>
        /// Subscribes to clock ticks. Auto-accept turns on at once unless flag 41 is unset and the
        /// main tutorial is unfinished; in that case it waits for the tutorial to end.
        /// </summary>
        public void checkTutorial()
        {
            init();

            if (!GameData.hero.checkConversionFlag(41) && !TutorialForm.isMainTutorialFinished)
            {
                TutorialForm.tutorialFinished += onTutorialFinished;
            }
            else
            {
                autoAcceptIsOn = true;
            }   
        }

        private void onTutorialFinished(TutorialForm tutorial)
        {
            autoAcceptIsOn = true;
            showAutoAccept();
            Statistics.GlobalLogEvent.fireEvent("tutorialFinished");
        }

        /// <summary>
        /// If a form of type T is already open, the callback runs and that form is returned.
        /// Otherwise a new one is spawned only when activate is true; in battle Form.enableFx is
        /// off during the spawn and restored after it. In every other case it returns null.
        /// </summary>
        protected static T activateParametricForm<T>(bool activate, bool inBattle, Action doOnActiveForm) where T : Form, new()
        {
            T shopForm = Form.Query(f => f is T) as T;
            if (shopForm != null)
            {
                if (doOnActiveForm != null)
                    doOnActiveForm();

                return shopForm;
            }

            if (activate)
            {
                if (inBattle)
                {
                    bool enableFxSave = Form.enableFx;
                    Form.enableFx = false;
                    shopForm = Widget.Spawn<T>();
                    Form.enableFx = enableFxSave;

                    return shopForm;
                }
                return Widget.Spawn<T>();
            }
            
            return null;
        }

        /// <summary>
        /// Never spawns: with no city buttons form open, it presses the HUD city button and returns
        /// null, so the caller has no form to show an avatar on.
        /// </summary>
        protected static CityButtonsForm activateCityButtonsForm(bool activate, bool inBattle, Action doOnActiveForm)
        {
            CityButtonsForm f = Form.Query(form => form is CityButtonsForm) as CityButtonsForm;
            if (f != null)
            {
                if (doOnActiveForm != null)
                    doOnActiveForm();

                return f;
            }

            if (activate)
            {
                HudForm form = Form.Query(_ => _ is HudForm) as HudForm;
                if (form != null)
                {
                    form.PressCityButton();
                }
            }

            return f;
        }

        /// <summary>
        /// For an already open form, the callback opens the quest dialog without resetting the
        /// auto-accept timer; inBattle is true while a BattleArenaForm is shown.
        /// </summary>
        public static void showQuestAvatarScreen(TaskQuestData data)
        {
            TaskQuestProto proto = data.getPrototype();

            QuestAvatar avatar = proto.getAvatar();
            if (avatar != null && screenNames.ContainsKey(avatar.screen))
            {
                Form window = screenNames[avatar.screen](true, Form.IsAny(form => form is Gui.BattleArenaForm), () => QuestManager.instance.showQuestDialogDelayed(data, false));
                if (window != null)
                {
                    if (window is QuestAvatarFormInterface)
                        ((QuestAvatarFormInterface)window).showQuestAvatar(avatar);
                    else
                        Log.e("QuestManager.showQuestAvatarScreen: Form is not prepared for Task Quests.");
                }
            }
        }

        /// <summary>
        /// activate is false, so only a form that is already open gets refreshed.
        /// </summary>
        public static void updateQuestAvatarScreen(TaskQuestData data)
        {
            if (data == null)
                return;

            TaskQuestProto proto = data.getPrototype();

            QuestAvatar avatar = proto.getAvatar();
            if (avatar != null && screenNames.ContainsKey(avatar.screen))
            {
                Form window = screenNames[avatar.screen](false, false, null);
                if (window != null)
                {
                    if (window is QuestAvatarFormInterface)
                        ((QuestAvatarFormInterface)window).showQuestAvatar(avatar);
                    else
                        Log.e("QuestManager.updateQuestAvatarScreen: Form is not prepared for Task Quests.");
                }
            }
        }

        public TaskQuestData getQuest( int questId )
        {
            return GameData.getTaskQuest( questId );
        }

        /// <summary>
        /// The first quest whose avatar image equals the text, or null.
        /// </summary>
        public TaskQuestData getQuestByImage(string questImage)
        {
            return GameData.taskQuestList.value.Find(questData => {
                TaskQuestProto proto = questData.getPrototype();
                if (proto != null)
                {
                    QuestAvatar avatar = proto.getAvatar();
                    if (avatar != null && avatar.image == questImage)
                        return true;
                }

                return false;
            });
        }

        public void turnNotification( bool value )
        {
            notificationOn = value;
        }

        /// <summary>
        /// Finished and in-progress quests are queued for a notification; other statuses only
        /// refresh the tutorial and the listeners.
        /// </summary>
        private void updateQuest( TaskQuestData questData )
        {
            if( questData.status == TaskQuestData.Status.FINISHED )
            {
                TaskQuestNotification.Enqueue( questData );
            }
            else if( questData.status == TaskQuestData.Status.IN_PROGRESS )
            {
                TaskQuestNotification.Enqueue( questData );
            }

            TutorialForm.UpdateTaskQuestState ();

            notify();
        }

        /// <summary>
        /// Each current id removes one matching entry from a copy of the previous ids. With
        /// previous {1,2} and current {2,3}, 2 matches and 3 does not, so the loop stops with
        /// changed set. With previous {1,2} and current {1}, the leftover 2 also counts as a
        /// change. The auto-accept candidate is recomputed on every call.
        /// </summary>
        public override void notify(int flags)
        {
            List<int> ids = new List<int>(taskQuestsIds);
            taskQuestsIds.Clear();
            
            bool changed = false;
            foreach (TaskQuestData data in GameData.taskQuestList.value)
            {
                bool presented = false;

                taskQuestsIds.Add(data.questId);
                
                for (int i = 0; i < ids.Count; ++i)
                {
                    if (ids[i] == data.questId)
                    {
                        ids.RemoveAt(i);
                        presented = true;
                        break;
                    }
                }
                
                if (!presented)
                {
                    changed = true;
                    break;
                }
            }

            if (!changed && ids.Count > 0)
                changed = true;

            if (changed)
                flags = flags | QUEST_COUNT_CHANGE;
            
            autoAcceptQuest = getAutoAccept();
            
            base.notify(flags);
        }

        /// <summary>
        /// Only while fewer than ACTIVE_QUEST_LIMIT quests are active: the first available quest in
        /// list order whose prototype allows auto-accept, otherwise null.
        /// </summary>
        private TaskQuestData getAutoAccept()
        {
            if (getActiveQuestCount() < ACTIVE_QUEST_LIMIT)
            {
                foreach (TaskQuestData data in GameData.taskQuestList.value)
                {
                    if (data.getPrototype().autoAccept)
                    {
                        if (data.status == TaskQuestData.Status.AVAILABLE)
                            return data;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Every status except AVAILABLE and UNDEFINED counts, including finished quests.
        /// </summary>
        private int getActiveQuestCount()
        {
            int count = 0;

            foreach (TaskQuestData data in GameData.taskQuestList.value)
            {
                if (data.status != TaskQuestData.Status.AVAILABLE && data.status != TaskQuestData.Status.UNDEFINED)
                {
                    ++count;
                }
            }

            return count;
        }

        public void showQuestDialogDelayed( TaskQuestData data, bool autoAcceptReset )
        {
            showQuestDialogDelayed( data, autoAcceptReset, false );
        }

        /// <summary>
        /// When a BattleArenaForm or LevelUpForm is open (matched by exact type) and force is
        /// false, showing waits for the first such form's destroyed event. Otherwise it runs at
        /// once, unless a wait is already pending; force skips the form check but not a pending
        /// wait.
        /// </summary>
        public void showQuestDialogDelayed( TaskQuestData data, bool autoAcceptReset, bool force )
        {
            // The dialog opens only if none is already shown. With autoAcceptReset, the show time
            // is stamped and the candidate dropped, so the next auto-accept needs another notify
            // and the full delay.
            System.Action<Form> doOnDestroy = _ => {
                _autoAcceptDelayed = false;

                QuestDialogForm dialogForm = Form.Query(form => form is QuestDialogForm) as QuestDialogForm;
                if (dialogForm == null)
                {
                    QuestDialogForm.show(data);
                    if (autoAcceptReset)
                    {
                        autoAcceptShowTime = GameData.session.serverTimeL;
                        autoAcceptQuest = null;
                    }
                }
            };

            Type[] types = new Type[] { typeof(BattleArenaForm), typeof(LevelUpForm) };
            List<Form> forms = new List<Form>();
            
            Form.Query(ref forms, f => Array.Exists(types, t => f.GetType() == t ));
            if (forms.Count > 0 && !force)
            {
                _autoAcceptDelayed = true;

                Form form = forms[0];
                form.destroyed += doOnDestroy;
                Log.i("QUEST DIALOG FORM POSTPONED: " + form.GetType());
            }
           else if ( !_autoAcceptDelayed)
            {
                doOnDestroy(null);
            }
        }

        /// <summary>
        /// For example, if the dialog was last shown at 10000 ms, it returns once serverTimeL
        /// passes 13000. While the clock is unset, serverTimeL is 0 and nothing is shown. A
        /// candidate that is no longer available is dropped instead.
        /// </summary>
        private void showAutoAccept()
        {
            if (autoAcceptIsOn && autoAcceptQuest != null && autoAcceptShowTime + AUTO_ACCEPT_TIMER < GameData.session.serverTimeL)
            {
                if (autoAcceptQuest.status == TaskQuestData.Status.AVAILABLE)
                    showQuestDialogDelayed(autoAcceptQuest, true);
                else
                    autoAcceptQuest = null;
            }
        }

        /// <summary>
        /// Always returns false. Changes are ignored while notifications are off or when the event
        /// owner is not a quest.
        /// </summary>
        public bool onQuestChange(Event evt)
        {
            TaskQuestData questData = evt.owner as TaskQuestData;
            if (notificationOn && questData != null)
                updateQuest(questData);
            return false;
        }

        private void onServerTime(DateTime obj)
        {
            showAutoAccept();
        }

        /// <summary>
        /// A null quest is never visible; otherwise its dialog must be active and auto-accept must
        /// be on.
        /// </summary>
        public static bool isTaskQuestVisible( TaskQuestData data )
        {
            return data == null ? false : data.dialogActive && instance.autoAcceptIsOn;
        }

		/// <summary>
		/// False if a button with this name already exists. True at once for a visible quest on
		/// this screen whose image ends the button name; otherwise true if any quest on the screen
		/// is visible.
		/// </summary>
		public static bool needCreateTaskButton( string screenName, string buttonName, List<QuestButtonWidget> questsPlaces )
        {
            if (questsPlaces != null && questsPlaces.Find(btn => btn.Name == buttonName) != null)
                return false;

            bool result = false;

            foreach (TaskQuestData questData in GameData.taskQuestList.value)
            {
                QuestAvatar questAvatar = questData.getPrototype().getAvatar();
                if (questAvatar == null || questAvatar.screen != screenName)
                    continue;

                bool isVisible = isTaskQuestVisible(questData);
                if (isVisible && buttonName.EndsWith(questAvatar.image))
                    return true;
                result |= isVisible;
            }

            return result;
        }

		/// <summary>
		/// Works on a copy, so the caller's list is left as it is. It hides every button, then
		/// gives each quest on this screen (except Daily, Unique, Repeated and Promo types) the
		/// button whose name ends with its image, or else the first free one. Each button is used
		/// once, and quests beyond the number of buttons get none.
		/// </summary>
		public static void updateTaskQuestButtonsOnForm( List<QuestButtonWidget> buttons, string screenName, bool showAvatar = true )
        {
            if (buttons == null)
                return;

			List<QuestButtonWidget> widgtetList = new List<QuestButtonWidget>(buttons);

			foreach (QuestButtonWidget btn in widgtetList)
            {
                btn.clearAvatar();
                btn.Visible = false;
            }

            foreach (TaskQuestData questData in GameData.taskQuestList.value)
            {
                QuestAvatar questAvatar = questData.getPrototype().getAvatar();

                string type = questData.getPrototype().type;


                if (questAvatar != null && questAvatar.screen == screenName && widgtetList.Count > 0
                    &&  (type != "Daily" && type != "Unique" && type != "Repeated" && type != "Promo"))
                {
                    QuestButtonWidget btn =  widgtetList.Find( btn_ => btn_.Name.EndsWith(questAvatar.image) );
                    if (btn == null)
                    {
                        btn = widgtetList[0];
                    }
                    widgtetList.Remove(btn);

                    btn.Visible = true;
                    btn.setQuestImage(questData, true);

                    if (showAvatar)
                        btn.addAvatar();
                }
            }
        }

		/// <summary>
		/// Clicks the button bound to this exact quest object; if no button is bound, nothing
		/// happens.
		/// </summary>
		public static void doClickTaskQuestButton( TaskQuestData questData, List<QuestButtonWidget> questsPlaces )
        {
            if( questData != null && questsPlaces != null )
            {
				 QuestButtonWidget questButton = questsPlaces.Find(btn => btn.questData == questData);
                if (questButton != null)
                    questButton.DoClick();
            }
        }

		/// <summary>
		/// Spawns a button with the placeholder's rect and name, attaches it under the
		/// placeholder's parent and adds it to the list, creating the list when it is null.
		/// </summary>
		public static void addTaskQuestButton( Widget qButtonPlace, ref List<QuestButtonWidget> questsPlaces, Action<QuestButtonWidget> click = null )
        {
            if (qButtonPlace == null)
                return;

            if (questsPlaces == null)
				questsPlaces = new List<QuestButtonWidget>();

			QuestButtonWidget btn = Widget.Spawn<QuestButtonWidget>();
            btn.Rect = qButtonPlace.Rect;
            btn.Name = qButtonPlace.Name;

            if (click != null)
                btn.Click += click;

            btn.AttachTo(qButtonPlace.Parent);

            questsPlaces.Add(btn);
        }

        /// <summary>
        /// False when there is no quest list or the list is empty.
        /// </summary>
        public static bool hasTaskQuests()
        {
            return GameData.taskQuestList != null && GameData.taskQuestList.value.Count > 0;
        }
    }
}
