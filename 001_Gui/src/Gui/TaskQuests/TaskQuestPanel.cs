/*
 * Shows the player's task quests as a slide-in side panel of TaskQuestPanelItem cells. On
 * QUEST_UPDATED, onQuestsChange compares GameData.taskQuestList with curTaskQuests. It destroys
 * cells for quests that are gone, spawns cells for new ones, sorts the stack and trims it toward
 * three entries. The static IsExpanded value, the TaskQuestPanelToggle and the fixed-step slide
 * animation are kept in sync: a toggle press sets IsExpanded, a change of IsExpanded flips the
 * toggle, and OnFixedUpdate eases PanelRoot.X between the expanded and minimized positions. The
 * panel stays hidden until the main tutorial is finished and at least one quest is shown.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Gui.Animation;
using Logic;
using UnityEngine;

#endregion

namespace Gui.TaskQuests {
	
	[TypeName]
	public sealed class TaskQuestPanel : Form {
		
		#region Static interface

		/// <summary>
		/// Static, so the expanded or collapsed choice outlives a single panel and is shared by
		/// every instance; HandleStateChange and HandleToggle keep it equal to PanelToggle.State.
		/// </summary>
		public static readonly SharedValue<bool> IsExpanded = new SharedValue<bool>(true);
		/// <summary>
		/// Seconds for a full slide: each fixed step moves ExpandValue by fixedDeltaTime / 0.25, so
		/// with a 0.02 s step it moves 0.08 per step and takes 13 steps.
		/// </summary>
		private static readonly float ExpandTime = 0.25f;

		#endregion

		#region Controls

		[BindWidget("PanelRoot")] private Widget PanelRoot;
		[BindWidget("ItemsRoot")] private Widget ItemsRoot;
		[BindWidget("PanelToggle")] private TaskQuestPanelToggle PanelToggle;
		[BindWidget("ItemsStack")] private StackWidget ItemsStack;

		#endregion

		#region Instance variables

		private readonly AbstractDataChangeNotifier ChangeNofitier = new AbstractDataChangeNotifier();
		
		/// <summary>
		/// Quests that currently have a cell in ItemsStack; questsToRemove and questsToAdd are
		/// scratch lists that each onQuestsChange clears and refills.
		/// </summary>
		private readonly List<TaskQuestData> curTaskQuests = new List<TaskQuestData>();
		private readonly List<TaskQuestData> questsToRemove = new List<TaskQuestData>();
		private readonly List<TaskQuestData> questsToAdd = new List<TaskQuestData>();
		
		/// <summary>
		/// PanelRoot.X when fully shown, captured once in _OnConstructed; MinimizedPosition is that
		/// value plus the panel width, so the collapsed panel is shifted by its own width.
		/// </summary>
		private float ExpandedPosition;
		private float MinimizedPosition;
		/// <summary>
		/// 0 means minimized and 1 expanded; it starts at 1, so a panel created while IsExpanded is
		/// false slides shut from the open position.
		/// </summary>
		private float ExpandValue;

		#endregion

		#region Constructor

		public TaskQuestPanel() {
		}

		#endregion


		#region Life cycle management

		protected override void _Construct() {
			base._Construct();
			Layer = Layer.TaskQuestPanel;
			ExpandValue = 1.0f;
		}

		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();
			ApplyProto("TaskQuests/TaskQuestPanel");
		}

		protected override void _OnConstructed() {
			base._OnConstructed();
			
			// Subscribe first, then build the cells once from the current list so the panel is
			// filled without waiting for the next QUEST_UPDATED.
			QuestManager.instance.addEventListener(GameEvent.QUEST_UPDATED, onQuestsChange);
			onQuestsChange(null);
			
			checkTutorial();
			
			// OnFixedUpdate interpolates between these two values, read after the proto has laid
			// out PanelRoot.
			ExpandedPosition = PanelRoot.X;
			MinimizedPosition = ExpandedPosition + PanelRoot.Width;
			
			// The toggle's State starts false and is flipped to true before Toggled is subscribed,
			// so this first flip neither reaches HandleToggle nor writes IsExpanded.
			if (!PanelToggle.State) {
				PanelToggle.Toggle();
			}

			PanelToggle.Toggled += HandleToggle;
			// HandleStateChange then brings the toggle in line with IsExpanded, for example
			// collapsing it when an earlier panel left IsExpanded false.
			ChangeNofitier.addDataToListen(IsExpanded, HandleStateChange, true);
		}

		protected override void _OnDestroy() {
			// Listeners on IsExpanded, QUEST_UPDATED and tutorial completion are dropped before
			// the base teardown.
			ChangeNofitier.clearAllData();
			
			QuestManager.instance.removeEventListener(GameEvent.QUEST_UPDATED, onQuestsChange);
			clearFinishTutorialEvent();

			base._OnDestroy();
		}

		#endregion


		#region Implementation

		private bool HandleStateChange(Logic.Event e) {
			SharedValue<bool> state = (SharedValue<bool>) e.owner;
			
			// Flipping the toggle raises Toggled and reaches HandleToggle; there IsExpanded
			// already equals the new State, so no Set happens and the change does not bounce back.
			if (PanelToggle.State != state) {
				PanelToggle.Toggle();
			}

			return false;
		}

		private void ResizeComponents() {
			// ItemsRoot is sized to the stack's current height and redrawn only when that height
			// actually changed.
			if (ItemsRoot != null && ItemsStack != null) {
				if (ItemsStack.Height != ItemsRoot.Height) {
					ItemsRoot.Height = ItemsStack.Height;
					ItemsRoot.UpdateView(true);
				}
			}
		}

		public override void OnUpdateState() {
			base.OnUpdateState();
			UpdateToggle();
			ResizeComponents();
		}

		public override void OnFixedUpdate(float delta) {
			base.OnFixedUpdate(delta);

			
			// ExpandValue moves toward 1 or 0 at a constant rate and is clamped; SmoothStep eases
			// the position at both ends, and an ExpandValue of 0.5 puts X halfway between
			// MinimizedPosition and ExpandedPosition.
			if (IsExpanded) {
				if (ExpandValue < 1.0f) {
					ExpandValue = Mathf.Clamp01(ExpandValue + Time.fixedDeltaTime / ExpandTime);
				}
			}
			else {
				if (ExpandValue > 0.0f) {
					ExpandValue = Mathf.Clamp01(ExpandValue - Time.fixedDeltaTime / ExpandTime);
				}
			}

			PanelRoot.X = Mathf.SmoothStep(MinimizedPosition, ExpandedPosition, ExpandValue);
		}

		private void HandleToggle(TaskQuestPanelToggle toggle) {
			// Writes the shared value only when it differs, which avoids a change notification
			// that would run HandleStateChange again; InvalidateState then refreshes the highlight
			// through OnUpdateState.
			if (IsExpanded != PanelToggle.State) {
				IsExpanded.Set(PanelToggle.State);
			}
			
			InvalidateState();
		}

		private void UpdateToggle() {
			// The toggle pulses only while the panel is collapsed and at least one shown quest
			// waits to be accepted or is ready to hand in.
			PanelToggle.IsHightlighted = !IsExpanded && (CanAcceptQuest() || CanCompleteQuest());
		}

		private bool CanAcceptQuest() {
			return curTaskQuests.Find(q => q.status == TaskQuestData.Status.NOT_ACCEPTED) != null;
		}

		private bool CanCompleteQuest() {
			return curTaskQuests.Find(q => q.status == TaskQuestData.Status.FINISHED) != null;
		}
		
		public void getQuestsFromServer() {
			GameCore.NetworkClient.SendQuery("aquest.list", null, true);
		}
		
		private void onTutorTaskQuest(TutorialForm tutorial) {
			updateVisibility();
			TutorialForm.tutorialFinished -= onTutorTaskQuest;
		}
		
		/// <summary>
		/// Quests are matched by questId, not by reference. A quest in curTaskQuests but missing
		/// from the new list goes to questsToRemove; one in the new list but not in curTaskQuests
		/// goes to questsToAdd. When either list is non-empty the cells are rebuilt; otherwise the
		/// existing cells are only re-sorted, since their statuses may have changed.
		/// </summary>
		private bool onQuestsChange(Logic.Event evt) {
			List<TaskQuestData> questList = GameData.taskQuestList.value;
			
			//remove/add
			questsToRemove.Clear();
			foreach(TaskQuestData data in curTaskQuests) {
				if(questList.Find(q => q.questId == data.questId) == null) {
					questsToRemove.Add(data);
				}
			}

			questsToAdd.Clear();
			foreach(TaskQuestData data in questList) {
				if(curTaskQuests.Find(q => q.questId == data.questId) == null) {
					questsToAdd.Add(data);
				}
			}

			//sorting new quests
			questsToAdd.Sort(compareTaskQuestData);

			if(questsToAdd.Count > 0 || questsToRemove.Count > 0) {
				//update cells array
				removeCellsArray();
			} else {
				//sort cell array
				sortSlots(sortComparer);
			}

			InvalidateState();
			updateVisibility();
			
			return false;
		}
		
		private void _checkVisibleSlotRestriction() {
			// With more than three quests, eligible ones are removed type by type in this order
			// until three remain; a later type is touched only if the earlier types did not bring
			// the count down to three.
			if (curTaskQuests.Count <= 3) {
				return;
			}
			
			_removeUnnecessaryQuests("Present");
			_removeUnnecessaryQuests("Daily");
			_removeUnnecessaryQuests("Unique");
			_removeUnnecessaryQuests("Repeated");
			_removeUnnecessaryQuests("Promo");
			_removeUnnecessaryQuests("Story");
		}
		
		private void _removeUnnecessaryQuests(string type) {
			if (curTaskQuests.Count <= 3) {
				return;
			}
			
			// A negative weight for the type name means the whole type is skipped.
			int typeWeight = TaskQuestProto.typeWeight(type);
			if (typeWeight < 0) {
				return;
			}
			
			// Walks from the end so RemoveAt does not shift entries not yet visited. Only
			// NOT_ACCEPTED or UNDEFINED quests of this type are dropped, together with their cell.
			// For example, five quests with no Present ones, whose last two are not-accepted Daily
			// quests, end at three after the Daily pass.
			for(int i = curTaskQuests.Count-1; i >= 0; i--) {
				if (curTaskQuests.Count <= 3) {
					break;
				}
				
				TaskQuestData questData = curTaskQuests[i];
				if (questData.getPrototype().typeWeight() == typeWeight && 
				    (questData.status == TaskQuestData.Status.NOT_ACCEPTED || 
					 questData.status == TaskQuestData.Status.UNDEFINED)) {
					curTaskQuests.RemoveAt(i);
					TaskQuestPanelItem cell = getCellByData(questData);
					if (cell != null) {
						cell.Destroy();
					}
				}
			}
		}
		
		private void removeCellsArray() {
			List<TaskQuestPanelItem> removeCells = new List<TaskQuestPanelItem>();
			// A quest whose cell cannot be found stays in curTaskQuests; matched cells are
			// collected first and destroyed only after the loop.
			foreach(TaskQuestData questData in questsToRemove) {
				TaskQuestPanelItem questCell = getCellByData(questData);
				if (questCell != null) {
					removeCells.Add(questCell);
					curTaskQuests.Remove(questData);
				}
			}

			foreach(TaskQuestPanelItem questCell in removeCells) {
				removeCell(questCell);
			}
			questsToRemove.Clear();
			
			addCellsArray();
		}
		
		private TaskQuestPanelItem getCellByData(TaskQuestData questData) {
			if (questData != null && ItemsStack != null && ItemsStack.ChildCount > 0) {
				// Cells are matched to data by reference through GetQuest, searching every child
				// of ItemsStack.
				return (TaskQuestPanelItem)ItemsStack.FirstChild.List.ToList().Find(widget => (widget as TaskQuestPanelItem).GetQuest() == questData);
			}
			return null;
		}
		
		private void removeCell(TaskQuestPanelItem slot) {
			if (slot != null) {
				// Detaching the quest first makes the item drop its listener on that data before
				// the widget is destroyed.
				slot.SetQuest(null);
				slot.Destroy();
			}
		}
		
		private void addCellsArray() {
			foreach(TaskQuestData questData in questsToAdd) {
				if (questData != null) {
					// Each new quest gets its own spawned cell and is recorded in curTaskQuests;
					// the whole stack is then re-sorted and trimmed.
					TaskQuestPanelItem questCell = ItemsStack.SpawnChild <TaskQuestPanelItem>();
					questCell.SetQuest(questData);
					curTaskQuests.Add(questData);
				}
			}
			questsToAdd.Clear();

			sortSlots(sortComparer);
			
			//check visible quests
			finishAnimationCells();
			
			_checkVisibleSlotRestriction();

			//check sizes
			UpdateView();
		}
		
		private void finishAnimationCells() {
			// Runs onQuestsChange again, comparing the updated curTaskQuests with the quest list
			// once more.
			onQuestsChange(null);
		}
		
		private void updateVisibility() {
			// Hidden when there are no quests or the main tutorial is still running.
			bool show = curTaskQuests.Count > 0 && TutorialForm.isMainTutorialFinished;
			
			Visible = show;
		}
		
		private void checkTutorial() {
			if (!TutorialForm.isMainTutorialFinished) {
				// The handler refreshes visibility when the tutorial ends and then unsubscribes
				// itself.
				TutorialForm.tutorialFinished += onTutorTaskQuest;
			}
			
			updateVisibility();
		}
		
		private void clearFinishTutorialEvent() {
			if (!TutorialForm.isMainTutorialFinished) {
				TutorialForm.tutorialFinished -= onTutorTaskQuest;
			}
		}
		
		private void onSelectQuest(TaskQuestPanelItem sender) {
			if(sender != null) {
			}
		}
		
		/// <summary>
		/// Returns true when slot1 belongs after slot2, which makes sortSlots swap them; non-item
		/// widgets and cells without a quest are never swapped.
		/// </summary>
		private bool sortComparer(Widget slot1, Widget slot2) {
			TaskQuestPanelItem questCell1 = slot1 as TaskQuestPanelItem;
			TaskQuestPanelItem questCell2 = slot2 as TaskQuestPanelItem;
			if(questCell1 == null || questCell2 == null) {
				return false;
			}
			
			TaskQuestData questData1 = questCell1.GetQuest();
			TaskQuestData questData2 = questCell2.GetQuest();
			if(questData1 == null || questData2 == null) {
				return false;
			}
			
			return compareTaskQuestData(questData1, questData2) > 0;
		}
		
		/// <summary>
		/// A positive result means questA goes after questB. Quests are ordered by higher
		/// typeWeight first, then higher status value, then later startTime. For example, weights 5
		/// and 2 put the weight-5 quest first whatever the statuses are.
		/// </summary>
		private int compareTaskQuestData(TaskQuestData questA, TaskQuestData questB) {
			//quests by type
			TaskQuestProto protoA = questA.getPrototype();
			TaskQuestProto protoB = questB.getPrototype();
			if(protoA.typeWeight() < protoB.typeWeight()) {
				return 1;
			} else if(protoA.typeWeight() > protoB.typeWeight()) {
				return -1;
			}
			
			//quests by status 
			if(questA.status < questB.status) {
				return 1;
			} else if(questA.status > questB.status) {
				return -1;
			}
			
			//quests by start time
			if(questA.startTime < questB.startTime) {
				return 1;
			} else if(questA.startTime > questB.startTime) {
				return -1;
			}
			
			return 0;
		}
		
		//slots sort
		private bool sortSlots(Func<Widget, Widget, bool> comparer) {
			bool res = false;
			if (comparer == null || ItemsStack.ChildCount < 2) {
				return false;
			}
			
			// Exchange sort over the stack's linked list: each node is compared with every later
			// one and their widget values are swapped when out of order, so after its inner pass a
			// node holds the first of the remaining items. Nodes stay in place and only their
			// Value changes; the result tells whether any swap happened.
			for (LinkedListNode<Widget> firstItem = ItemsStack.FirstChild; firstItem != null; firstItem = firstItem.Next) {
				for (LinkedListNode<Widget> secondItem = firstItem.Next; secondItem != null; secondItem = secondItem.Next) {
					if (comparer(firstItem.Value, secondItem.Value)) {
						swapSlotCells(firstItem, secondItem);
						res = true;
					}
				}
			}
			
			return res;
		}
		
		private void swapSlotCells(LinkedListNode<Widget> w_1, LinkedListNode<Widget> w_2) {
			if (w_1 != null && w_2 != null) {
				Widget temp = w_1.Value;
				w_1.Value = w_2.Value;
				w_2.Value = temp;
			}
		}

		#endregion
	}
}
