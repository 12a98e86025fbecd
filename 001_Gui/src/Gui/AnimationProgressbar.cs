/*
 * Progress bar drawn by an animation: one named child node is set to a frame from 1 to 100 that
 * matches the progress value. Progress is clamped to [0, 1] and reapplied after every set and
 * animation reset. An optional `filled` event fires when a caller asks for it and the value
 * reaches 1.
 */
using Animations;
using UnityEngine;
using System;
using Gui;

namespace Gui
{
    [TypeName("flash_progressbar")]
    public class AnimationProgressbar : AnimationWidget
    {
        protected float mProgress;
        private string mNodeForProgress = string.Empty;

        #region Events
        
        public event Action<AnimationProgressbar> filled;
        #endregion
        
        #region Binded properties
        
        /// <summary>
        /// Name of the child node whose frame shows progress; if no node matches, RefreshProgress
        /// does nothing.
        /// </summary>
        [BindAttribute("progress_node")]
        public string NodeForProgress
        {
            get { return mNodeForProgress; }
            set {
                mNodeForProgress = value;
            }
        }
        #endregion

        public float GetProgress()
        {
            return mProgress;
        }

        public void SetProgress(float value)
        {
            SetProgress(value, false);
        }

        public void SetProgress(float value, bool invokeFilled)
        {
            mProgress = Mathf.Clamp01(value);
            // Fires on every call that reaches 1 with invokeFilled set, not only on the first
            // transition, and before the frame is refreshed.
            if (mProgress >= 1 && invokeFilled)
                _raiseFilledEvent();

            RefreshProgress();
        }

        protected override void _OnDestroy()
        {
            filled = null;
            base._OnDestroy();
        }
        
        public override void ResetAnimation(Action onFinishEvent = null)
        {
            base.ResetAnimation(onFinishEvent);
            // A reset may change the node's frame, so the current progress is applied again.
            RefreshProgress();
        }

        protected void RefreshProgress()
        {
            var progressNode = mAnimation.FindChild(new SearchPath(mNodeForProgress, 1));
            if (progressNode != null)
            {
                int maxFrame = 100;
                // Maps progress to frames 1 to 100 with rounding. For example, 0 gives 1, 0.5
                // gives 51.0 and so 51, and 1 gives 100.5 and so 100.
                int frame = (int)(1.5f + (maxFrame - 1) * mProgress);
                progressNode.CurrentFrame = frame;
                progressNode.Play(0, false);
                if(frame == maxFrame)
                {
                    // At the last frame, if label 101 is named "loop", the node plays its second
                    // animation index instead.
                    var label = progressNode.Labels != null ? progressNode.Labels.FindLabel(101) : null;
                    if(label != null && label == "loop")
                    {
                        progressNode.Play(1, false);
                    }

                }
            }
        }
        
        #region Updating
        
        public override void OnUpdate(float delta)
        {
            base.OnUpdate(delta);
        }
        #endregion
        
        #region Binded Events methods
        
        private void _raiseFilledEvent()
        {
            if(filled != null)
                filled(this);
        }
        #endregion
    }
}
