/*
 * One row of the task quest panel: a portrait button, a countdown timer, a progress bar and status
 * icons for a single TaskQuestData. SetQuest moves the change listener to the new data and
 * invalidates it. OnUpdateData and any later change of that data run HandleQuestChange to refresh
 * the icons and progress, and the server-time event keeps the countdown text current. Pressing the
 * portrait opens the quest form, a quest dialog or the avatar screen, depending on status and
 * prototype flags.
 */
#region Using Directives

using System;
using Gui.Animation;
using Logic;

#endregion

namespace Gui.TaskQuests
{
    [TypeName]
    public sealed class TaskQuestPanelItem : Widget
    {
        #region Controls

		[BindWidget("TaskQuestActor")] private TaskQuestPanelActor taskButton;
        [BindWidget("timer")] private TextWidget lblTime;
        [BindWidget("task_progress")] private ProgressWidget progress;
		[BindWidget("icon_check")] private AnimableWidget iconCheck;
		[BindWidget("icon_new")] private Widget iconNew;
		[BindWidget("icon_failed")] private ImageWidget iconFailed;
		[BindWidget("image_storyline")] private ImageWidget iconStoryline;

        #endregion

        #region Instance variables
		
		private readonly AbstractDataChangeNotifier questNotifier = new AbstractDataChangeNotifier();
      	/// <summary>
      	/// Last status seen; it starts as UNDEFINED, so the first HandleQuestChange for a real
      	/// quest counts as a change.
      	/// </summary>
      	private TaskQuestData.Status status = TaskQuestData.Status.UNDEFINED;
		public TaskQuestData taskQuestData;
        
		#endregion

		public TaskQuestData GetQuest() {
			return taskQuestData;
		}

		/// <summary>
		/// The old data's listener is removed before the new one is added, so the item follows one
		/// quest only; passing null clears both the data and its listener.
		/// </summary>
		public void SetQuest(TaskQuestData taskQuest) {
			TaskQuestData oldData = taskQuestData;
			taskQuestData = taskQuest;
			if (taskQuest != null) {
				taskButton.SetQuest(taskQuest);
				if(oldData != null) {
					questNotifier.removeDataToListen(oldData);
				}
				questNotifier.addDataToListen(taskQuestData, HandleQuestChange, false);
				InvalidateData();
			}
			else {
				ClearTaskQuestData(oldData);
			}
		}
		
		#region Life cycle management

		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();
			ApplyProto("TaskQuests/TaskQuestPanelItem");
		}

		protected override void _OnConstructed() {
			base._OnConstructed();
			
			LogicSession.serverTimeEvent += HandleServerTime;
            taskButton.pressed += HandleActorPress;
		}

		/// <summary>
		/// Listeners are dropped so a destroyed item stops handling quest and time changes;
		/// HandleQuestChange also checks Age for that case.
		/// </summary>
		protected override void _OnDestroy() {
			base._OnDestroy();
			
			questNotifier.clearAllData();
			ClearTaskQuestData(taskQuestData);
			
			LogicSession.serverTimeEvent -= HandleServerTime;
		}

		public override void OnUpdateData() {
			base.OnUpdateData();
			if (taskQuestData != null) {
				// Reuses the change handler with a synthetic event that carries the current data
				// as its owner.
				HandleQuestChange(new Event(GameEvent.QUEST_UPDATED) { owner = taskQuestData });
			}
		}

		public override void OnChildAdded(Widget child) {
			base.OnChildAdded(child);
		}

		#endregion
		
		#region Implementation

		private void HandleActorPress(ButtonWidget obj) {
			if (taskQuestData != null) {
				// In-progress quests open the full quest form. For other statuses, auto-accept,
				// phone, daily, unique, repeated or promo quests show the delayed quest dialog,
				// and all others open the avatar screen.
				if (taskQuestData.status == TaskQuestData.Status.IN_PROGRESS) {
					TaskQuestForm.show(taskQuestData);
				} else {
					TaskQuestProto proto = taskQuestData.getPrototype();
					if (proto.autoAccept || proto.phoneIcon || taskQuestData.isDaily || taskQuestData.isUnique || taskQuestData.isRepeated || taskQuestData.isPromo) {
						if (QuestManager.instance != null) {
							QuestManager.instance.showQuestDialogDelayed(taskQuestData, false, true);
						}
					} else {
						QuestManager.showQuestAvatarScreen(taskQuestData);
					}
				}
			}
		}

		private void ClearTaskQuestData(TaskQuestData taskQuest) {
			if( taskQuest != null) {
				questNotifier.removeDataToListen(taskQuest);
				taskQuestData = null;
			}
		}

		private bool HandleQuestChange(Event evt) {
			TaskQuestData data = evt.owner as TaskQuestData;
			if(data != null && GetAge() != Age.Destroyed) {
				TaskQuestProto proto = data.getPrototype();
				// The auto-finish dialog is shown only on the transition into FINISHED, not on
				// every refresh of a quest that is already finished.
				if(status != data.status) {
					status = data.status;
					if(status == TaskQuestData.Status.FINISHED && proto.autoFinish && QuestManager.instance != null) {
						QuestManager.instance.showQuestDialogDelayed(data, false);
					}
				}
				
				// Progress is written only while the quest is in progress; otherwise the bar keeps
				// its old value and is hidden below.
				if(status == TaskQuestData.Status.IN_PROGRESS) {
					progress.Value = data.getProgressPercent();
				} 
				
				iconNew.Visible = status == TaskQuestData.Status.NOT_ACCEPTED;
				taskButton.IsHightlighted = status == TaskQuestData.Status.NOT_ACCEPTED;
				iconFailed.Visible = status == TaskQuestData.Status.FAILED;
				iconCheck.Visible = status == TaskQuestData.Status.FINISHED;
				iconStoryline.Visible = proto.type == "Story";
				lblTime.Visible = data.expiredTime > 0;
				progress.Visible = status == TaskQuestData.Status.IN_PROGRESS;
				
				// Refreshes the countdown right away instead of waiting for the next server-time
				// tick.
				HandleServerTime(GameData.session.serverTime);
			}
			return false;
		}

		private void HandleServerTime(DateTime time) {
			if(taskQuestData != null && lblTime != null) {
				// expiredTime is in seconds and serverTimeL in milliseconds, so the deadline is
				// scaled by 1000 first. For example, expiredTime 1000 with serverTimeL 940000
				// leaves 60000 ms before truncation. A passed deadline or an expiredTime of 0
				// shows empty text.
				if (taskQuestData.expiredTime <= 0) {
					lblTime.Text = String.Empty;
				} else {
					long diffSec = GameUtils.Utils.truncateSec(taskQuestData.expiredTime*1000L - GameCore.LogicSession.serverTimeL);
					if (diffSec >= 0L) {
						string lifetimeStr = Common.TextHelper.MakeTimeDiff(diffSec, true, false);
						lblTime.Text = lifetimeStr;
					} else {
						lblTime.Text = String.Empty;
					}
				}
			}
		}

		#endregion
    }
}
