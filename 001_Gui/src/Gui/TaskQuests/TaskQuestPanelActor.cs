/*
 * Draws the portrait button of one task quest cell. SetQuest stores the quest and its prototype
 * and invalidates data, after which OnUpdateData picks the portrait and the colored border. While
 * the owning item sets IsHightlighted, OnFixedUpdate replays a highlight animation every five
 * seconds.
 */
#region Using Directives

using Gui.Animation;
using Logic;
using UnityEngine;

#endregion

namespace Gui.TaskQuests
{
    [TypeName]
    public sealed class TaskQuestPanelActor : ButtonWidget
    {
		#region Static interface

		private static readonly float HightlightPeriod = 5.0f; // In seconds
		
		#endregion
		
        #region Controls

		[BindWidget("GreenBorder")] private ImageWidget GreenBorder;
		[BindWidget("BlueBorder")] private ImageWidget BlueBorder;
		[BindWidget("PortraitSwitch")] private SwitchWidget PortraitSwitch;
		[BindWidget("HighlightAnimation")] private AnimationWidget HighlightAnimation;

        #endregion

		#region Instance variables

		private TaskQuestData Quest;
		private TaskQuestProto QuestProto;
		private float HightlightTimer;

		#endregion
		
		#region Properties
		
		public bool IsHightlighted { get; set; }

		#endregion

		#region Interface
		
		public void SetQuest(TaskQuestData NewQuest) {
			Quest = NewQuest;
			if (NewQuest != null) {
				QuestProto = NewQuest.getPrototype();
			}
			InvalidateData();
		}

		#endregion
		
		#region Constructor

		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();
			ApplyProto("TaskQuests/TaskQuestPanelActor");
		}
		
		protected override void _OnConstructed() {
			base._OnConstructed();

			// The animation's view is clipped to its Bounds child, and the animation is held
			// stopped until the first highlight.
			HighlightAnimation.ViewRect = HighlightAnimation.AnimObject.GetChildBBox("Bounds");
			HighlightAnimation.Stop();
		}
		
		public override void OnFixedUpdate(float deltaTime) {
			base.OnFixedUpdate(deltaTime);
			
			// HightlightTimer counts down in fixed steps. Because it starts at 0, the first pulse
			// plays on the first step after highlighting begins, then every 5 s; turning the
			// highlight off freezes the timer where it is.
			if (IsHightlighted) {
				HightlightTimer -= Time.fixedDeltaTime;
				if (HightlightTimer < 0.0f) {
					HightlightTimer += HightlightPeriod;
					HighlightAnimation.ResetAnimation(HighlightAnimation.Stop);
				}
			}
		}
		
		#endregion
		
		public override void OnUpdateData() {
			base.OnUpdateData();
			UpdatePortrait();
			UpdatePortraitBorder();
		}
		
		#region Implementation
		
		private void UpdatePortrait() {
			// A null mode is passed when there is no quest.
			string portraitMode = null;
			if (Quest != null && QuestProto != null) {
				//phone icon for not accepted quest
				if (Quest.status == TaskQuestData.Status.NOT_ACCEPTED && QuestProto.phoneIcon) {
					portraitMode = "PHONE";
				} else {
					portraitMode = QuestProto.getAvatar().image;
				}
			}
			PortraitSwitch.Switch(portraitMode);
			
			// The chosen portrait may itself be a switch with one variant per hero class label.
			SwitchWidget s = PortraitSwitch.FirstActiveChild as SwitchWidget;
			if (s != null) {
				s.Switch(GameData.heroClass.label);
			}
		}
		
		private void UpdatePortraitBorder() {
			bool showBlueBorder = false;
			bool showGreenBorder = false;
			if (QuestProto != null) {
				string type = QuestProto.type;
				// Daily quests get the blue border, Unique and Story quests the green one, and
				// every other type gets neither.
				if (type == "Daily") {
					showBlueBorder = true;
				} else if (type == "Unique" || type == "Story") {
					showGreenBorder = true;
				}
			}
			
			BlueBorder.Visible = showBlueBorder;
			GreenBorder.Visible = showGreenBorder;
		}

		#endregion
    }
}
