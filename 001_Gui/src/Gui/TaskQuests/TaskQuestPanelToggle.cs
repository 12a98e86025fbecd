/*
 * A button with an arrow that switches the panel between expanded and collapsed. Each press
 * inverts State, mirrors the arrow and raises Toggled for the owning panel. While IsHightlighted
 * is set, the highlight animation is replayed every five seconds.
 */
#region Using Directives

using System;
using Gui.Animation;
using UnityEngine;

#endregion

namespace Gui.TaskQuests
{
    [TypeName]
    public sealed class TaskQuestPanelToggle : Widget
    {
		#region Static interface

		private static readonly float HightlightPeriod = 5.0f; // In seconds
		
		#endregion
		
		#region Events

		public event Action<TaskQuestPanelToggle> Toggled;
		
		#endregion
		
		#region Properties
		
		public bool State { get; private set; }
		
		public bool IsHightlighted { get; set; }

		#endregion
		
		#region Controls

		[BindWidget("ToggleButton")] private ButtonWidget ToggleButton;
		[BindWidget("ArrowImage")] private ImageWidget ArrowImage;
		[BindWidget("HighlightAnimation")] private AnimationWidget HighlightAnimation;
		
		#endregion

		#region Instance variables

		private float HightlightTimer;

		#endregion

		#region Constructor
		
		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();
			ApplyProto("TaskQuests/TaskQuestPanelToggle");
		}
		
		protected override void _OnConstructed() {
			base._OnConstructed();
			
			ToggleButton.pressed += HandleButtonPress;
			HighlightAnimation.ViewRect = HighlightAnimation.AnimObject.GetChildBBox("Bounds");
			HighlightAnimation.Stop();
		}

		public override void OnFixedUpdate(float deltaTime) {
			base.OnFixedUpdate(deltaTime);
			
			// The countdown starts at 0, so the first pulse plays on the first fixed step after
			// highlighting starts; while the highlight is off, the timer pauses.
			if (IsHightlighted) {
				HightlightTimer -= Time.fixedDeltaTime;
				if (HightlightTimer < 0.0f) {
					HightlightTimer += HightlightPeriod;
					HighlightAnimation.ResetAnimation(HighlightAnimation.Stop);
				}
			}
		}

		#endregion

		#region Implementation

		/// <summary>
		/// State starts false, and the arrow is mirrored while State is false. Toggled is raised on
		/// every flip, including flips made from code rather than by the button.
		/// </summary>
		public bool Toggle() {
			State = !State;
			ArrowImage.HorzFlip = !State;
			
			if (Toggled != null) {
				Toggled(this);
			}

			return State;
		}
		
		private void HandleButtonPress(ButtonWidget Button) {
			Toggle();
		}

		#endregion
    }
}
