/*
 * Per-region slot on the map that shows a fight button while its region is the current fight
 * region or while any task quest naming the region is in progress. It listens to the current fight
 * region and to the task quest list; the list handler rebuilds the matching quests and listens to
 * each of them, and every change ends in UpdateFightButton. Pressing the button makes the region
 * current and opens its RegionInfoForm. Static weak references give other code the button last
 * shown for the current region and the one last shown for a task quest.
 */
using System;
using System.Collections.Generic;
using Logic;

namespace Gui.Map
{
    [TypeName("FightButtonSocket")]
    public sealed class FightButtonSocket : Widget
    {
        private readonly Logic.AbstractDataChangeNotifier gameDataListener = new Logic.AbstractDataChangeNotifier();

        [BindAttribute("RegionId")]
        private int regionId;
        /// <summary>
        /// Quests from the task quest list whose regions include regionId, rebuilt on each list
        /// change.
        /// </summary>
        private readonly List<TaskQuestData> activeQuests = new List<TaskQuestData>(2);
        private readonly Logic.AbstractDataChangeNotifier activeQuestListener = new Logic.AbstractDataChangeNotifier();

        private bool IsTaskQuestRegoin()
        {
            var r = false;
            // There is no early exit: the result is true if at least one matching quest is in
            // progress.
            for (int i = 0, l = activeQuests.Count; i < l; ++i)
            {
                var q = activeQuests[i];
                r |= q.status == TaskQuestData.Status.IN_PROGRESS;
            }
            return r;
        }

		private void UpdateFightButton ()
		{
			var isRegion = (regionId == Logic.GameData.curFightRegion.RegionId);
            var isTaskQuest = IsTaskQuestRegoin();
            if (isRegion || isTaskQuest)
			{
				FightButtonWidget fightButton = null; 
				// An existing single FightButtonWidget child is reused, so the press handler is
				// attached only once, when the button is spawned.
				if (ChildCount == 1)
				{
					fightButton = FirstChild.Value as FightButtonWidget;
				}

				if (fightButton == null)
				{
					DestroyChilds();
                    fightButton = this.SpawnChild<FightButtonWidget>();
                    fightButton.Fight.pressed += HandleFightButtonPress;
                    fightButton.Activate(true);
				}
                fightButton.EnableTaskQuest(isTaskQuest);
                // These statics are shared by all sockets, so the last socket updated under each
                // condition wins; WeakReference does not keep a destroyed button alive.
                if (isRegion) activeFightButton = new WeakReference(fightButton);
                if (isTaskQuest) activeQuestButton = new WeakReference(fightButton);
			}
            else
            {
                DestroyChilds();
            }
		}
		
		private void HandleFightButtonPress(ButtonWidget button)
		{
			// Set cur region
            if (regionId != Logic.GameData.curFightRegion.RegionId)
            {
                // Only a change of region is stored and announced; pressing the current region's
                // button just opens the form.
                Logic.GameData.curFightRegion.RegionId = regionId;
                Logic.GameData.curFightRegion.Store();
                Logic.GameData.curFightRegion.notify();
            }

			// Open RegionForm
            var wnd = Widget.Spawn<RegionInfoForm>();
            wnd.Init(Logic.GameData.getRegion(regionId));
		}

		private static WeakReference activeFightButton;
        private static WeakReference activeQuestButton;

        public static FightButtonWidget GetActiveFightButton()
        {
            FightButtonWidget result = null;
			if (activeFightButton != null)
			{
				result = activeFightButton.Target as FightButtonWidget;
			}
            return result;
        }

        public static FightButtonWidget GetActiveQuestButton()
        {
            FightButtonWidget result = null;
            if (activeQuestButton != null)
            {
                result = activeQuestButton.Target as FightButtonWidget;
            }
            return result;
        }

		private bool HandleRegionDataChange(Logic.Event evt)
		{
			UpdateFightButton();

			return false;
		}

        private bool HandleTaskQuestChange(Logic.Event evt)
        {
            UpdateFightButton();

            return false;
        }
        private bool HandleTaskQuestListChange(Logic.Event evt)
        {
            var p = evt.owner as Logic.TaskQuestList;
            activeQuests.Clear();
            activeQuestListener.clearAllData();
            for (int i = 0, l = p.value.Count; i < l; ++i)
            {
                var q = p.value[i];
                if (q.regions != null)
                {
                    for (int j = 0, jl = q.regions.Length; j < jl; ++j)
                    {
                        var r = q.regions[j];
                        // A quest that lists regionId more than once is added and listened to once
                        // per occurrence.
                        if (r == regionId)
                        {
                            activeQuests.Add(q);
                            activeQuestListener.addDataToListen(q, HandleTaskQuestChange, false);
                        }
                    }
                }
            }

            UpdateFightButton();
            return false;
        }

		protected override void _OnConstructed()
		{
			base._OnConstructed();

            gameDataListener.addDataToListen(Logic.GameData.curFightRegion, HandleRegionDataChange, true);
            gameDataListener.addDataToListen(Logic.GameData.taskQuestList, HandleTaskQuestListChange, true);
		}

		protected override void _OnDestroy()
		{
			// Dropping both listeners stops their handlers from running on a destroyed socket.
			gameDataListener.clearAllData();
            activeQuestListener.clearAllData();

			base._OnDestroy();
		}
	}
}
