/*
 * Shows short animated notifications about quest progress, one at a time, fed from a static queue
 * shared by all instances. Enqueue adds a quest and calls ProcessNotificationQueue. That method
 * spawns a notification only when none is alive and no expanded TaskQuestPanel is open; while a
 * panel is expanded, it drops the whole queue instead. Each spawned form takes the next quest in
 * _OnConstructed and plays its transition. It destroys itself on the last frame and, once
 * destroyed, processes the queue again, so queued quests appear in order.
 */
using Gui;
using Animations;
using Common;
using Logic;

using UnityEngine;

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Gui.TaskQuests
{
    public sealed class TaskQuestNotification
        : Form
    {
		#region Variables
		// ----------------------------------------------------------------------
        private static readonly Queue<TaskQuestData> NotificationQueue = new Queue<TaskQuestData>();

        private TaskQuestData                   Quest;
		/// <summary>
		/// Count of live notifications, raised in _OnConstructed and lowered in _OnDestroy;
		/// ProcessNotificationQueue spawns only when it is 0.
		/// </summary>
		private static int                      InstanceCount	= 0;
        private CAnimation                      Animation       = null;
        
        [BindWidget("BodyContainer")]           private Widget                  BodyContainer       = null;
        [BindWidget("QuestStateSwitch")]        private SwitchWidget            QuestStateSwitch    = null;
        [BindWidget("ProgressLabel")]           private TextWidget              ProgressLabel       = null;
        [BindWidget("ActorContainer")]          private Widget                  ActorContainer      = null;
        [BindWidget("ActorWidget")]             private TaskQuestPanelActor     ActorWidget         = null;
        
        /// <summary>
        /// Extra vertical shift, read from the VerticalOffset attribute, added to both containers
        /// on top of their animated positions.
        /// </summary>
        [BindAttribute("VerticalOffset")] private float VerticalOffset = 0;
        // ----------------------------------------------------------------------
		#endregion
        
		#region Constructor
		public static void Enqueue(TaskQuestData Quest)
		{
			TaskQuestNotification.NotificationQueue.Enqueue(Quest);
            TaskQuestNotification.ProcessNotificationQueue();
		}

		// ----------------------------------------------------------------------
		protected override void _Construct()
		{
			base._Construct();
			this.Layer = Layer.Notifications;
            this.AutoSize = WidgetAutoSize.Fill;
		}

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("TaskQuests/TaskQuestNotification");
        }
        
        protected override void _OnConstructed()
        {
            base._OnConstructed();
            
            this.ActorWidget.SetState(ButtonWidget.State.Normal, true);
            this.ActorWidget.IsHightlighted = true;

            // The command attached to the last frame plays the animation with 0 and destroys the
            // form, which is what ends a notification.
            this.Animation = AniManager.Instantiate("transition_QuestPanel");
            if (this.Animation != null)
            {
                this.ApplyAnimation();
                this.Animation.Play(1, true);
                this.Animation.AttachCommand(SearchPath.Root, this.Animation.Root.TotalFrames, new CommandRTDelegate(delegate(ISymbol s)
                {
                    this.Animation.Play(0, true);
                    this.Destroy();
                    return (true);
                }));
            }

            // Takes the quest that caused this spawn; ProcessNotificationQueue spawns only when
            // the queue is non-empty, so there is an item to take.
            this.Quest = TaskQuestNotification.NotificationQueue.Dequeue();

            InstanceCount++;
        }

        protected override void _OnDestroy()
        {
            InstanceCount--;

            if (this.Animation != null)
            {
                this.Animation.Clear();
                this.Animation = null;
            }

            base._OnDestroy();
        }

        /// <summary>
        /// The queue is processed after destruction has finished, when InstanceCount has already
        /// dropped, so the next queued quest can spawn.
        /// </summary>
        protected override void _OnDestroyed()
        {
            base._OnDestroyed();
            TaskQuestNotification.ProcessNotificationQueue();
        }
        // ----------------------------------------------------------------------
        #endregion
        
        #region Inherited
        // ----------------------------------------------------------------------
        public override void OnFixedUpdate(float delta)
        {
            base.OnFixedUpdate(delta);
            
            // Ticks the animation and re-applies positions every fixed step so the containers
            // follow the animated symbols.
            if (this.Animation != null)
            {
                this.Animation.Tick();
                this.ApplyAnimation();
            }
        }

        public override void OnUpdateData()
        {
            base.OnUpdateData();

            // A data refresh pushes the quest to the actor widget and redraws the labels.
            this.ActorWidget.SetQuest(this.Quest);
            this.UpdateLabels();
        }
        // ----------------------------------------------------------------------
        #endregion

        #region Support
        // ----------------------------------------------------------------------
        private void ApplyAnimation()
        {
            if (this.Animation != null)
            {
                // Places the text body and the actor container at the current translation of the
                // plank_text and plank_avatar symbols, each offset on y by VerticalOffset.
                Geom2d.Vector VerticalOffsetVector = new Geom2d.Vector(0, this.VerticalOffset);

                ISymbol TextSymbol = this.Animation.FindChild(new SearchPath("animation.plank_text"));
                if (TextSymbol != null)
                {
                    this.BodyContainer.Position = TextSymbol.FullTransform.ExtractTranslate + VerticalOffsetVector;
                }

                ISymbol ActorSymbol = this.Animation.FindChild(new SearchPath("animation.plank_avatar"));
                if (ActorSymbol != null)
                {
                    this.ActorContainer.Position = ActorSymbol.FullTransform.ExtractTranslate + VerticalOffsetVector;
                }
            }
        }

        private void UpdateLabels()
        {
            if (this.Quest == null)
            {
                return;
            }

            // Finished quests show the Completed state; any other status shows Progress with a
            // count such as 3/10 for progress 3 of max 10.
            if (this.Quest.status == TaskQuestData.Status.FINISHED)
            {
                this.QuestStateSwitch.Switch("Completed");
            }
            else
            {
                this.QuestStateSwitch.Switch("Progress");
                this.ProgressLabel.Text = this.Quest.progress.ToString() + "/" + this.Quest.max.ToString();
            }
        }

        public static void ProcessNotificationQueue()
        {
            // The predicate rejects a TaskQuestPanel form while TaskQuestPanel.IsExpanded is set,
            // making hasNothingElse false.
            bool hasNothingElse = Form.IsAll(delegate(Form Each)
            {
                TaskQuestPanel TQP = Each as TaskQuestPanel;

                if (TQP != null && TaskQuestPanel.IsExpanded)
                {
                    return (false);
                }
                
                return (true);
            });

            if (hasNothingElse)
            {
                if (TaskQuestNotification.InstanceCount == 0 && TaskQuestNotification.NotificationQueue.Count > 0)
                {
                    Widget.Spawn<TaskQuestNotification>();
                }
            }
            else
            {
                // While an expanded panel is open, pending notifications are discarded rather than
                // kept for later.
                TaskQuestNotification.NotificationQueue.Clear();
            }
        }
        // ----------------------------------------------------------------------
        #endregion
    }
}
