/*
 * Shows a text quest's map icon with a countdown, a clock whose frame follows the pressed state,
 * and highlight and sign animations that run once the quest is finished. Every server-time tick
 * invalidates the state, which makes OnUpdateState recompute the timer text and the visibility of
 * each part from questData. SetQuest supplies the data and invalidates the widget. The server-time
 * subscription is removed on destroy, because the event is static and would otherwise keep calling
 * a dead widget.
 */
using System;
using Graphics;
using Common;
using Logic;
using Gui;
using Gui.Animation;


namespace Gui.Map
{
    public sealed class InProgressTextQuestIcon : QuestIconWidget
    {
        /// Случай, когда квест завершен.
        [BindWidget("anim_highlight")]
        private AnimableWidget _highlightAnim = null;
        
        [BindWidget("anim_sign")]
        private AnimableWidget _signAnim = null;

        [BindWidget("clock")]
        private ImageWidget _clock = null;

        [BindWidget("timer")]
        private Widget _timerWidget = null;

        /// Время квеста.
        [BindWidget("label_timer")]
        private TextWidget _timerLabel = null;

        /// <summary>
        /// Null until SetQuest. The visibility and animation sections skip when it is null.
        /// </summary>
        private TextQuestData questData;


        public InProgressTextQuestIcon()
        {
        }

        /// <summary>
        /// Called on each server-time event. It only invalidates, so the real refresh happens in
        /// OnUpdateState.
        /// </summary>
        private void _HandleServerTime(DateTime serverTime)
        {
            InvalidateState();
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Map/InProgressTextQuestIcon");
        }


        protected override void _OnConstructed()
        {
            base._OnConstructed();
            LogicSession.serverTimeEvent += _HandleServerTime;
            // Clock frame 1 is shown while the icon is pressed and frame 0 otherwise.
            change_state += (b) => _clock.ImageFrame = (uint)(_buttonState == ButtonWidget.State.Pressed ? 1 : 0);
        }

        protected override void _OnDestroy()
        {
            LogicSession.serverTimeEvent -= _HandleServerTime;
            base._OnDestroy();
        }

        public override void OnUpdateState()
        {
            base.OnUpdateState();

            // метка таймера
            if (_timerLabel != null)
            {
                TimeSpan completeTime = TextQuestHelper.ComputeCompleteTime(questData);
                // Only the Hours, Minutes and Seconds components of the TimeSpan are formatted.
                _timerLabel.Text = TextHelper.MakeTime(completeTime.Hours, completeTime.Minutes, completeTime.Seconds);
            }

            // сам таймер
            if (_timerWidget != null && questData != null)
            {
                // The countdown area is visible only while the quest is in progress.
                _timerWidget.Visible = questData.isInProgress();
            }

            // подсветка, указывающая, что квест готов к сдаче
            if (_highlightAnim != null && questData != null)
            {
                bool isFinished = questData.isFinished();
                _highlightAnim.Visible = isFinished;
                // The animations are started or stopped on every refresh, so they follow the quest
                // state after each tick.
                if (isFinished)
                    _highlightAnim.StartAnimation();
                else
                    _highlightAnim.StopAnimation();
            }
            
            if(_signAnim != null && questData != null)
            {
                bool isFinished = questData.isFinished();
                _signAnim.Visible = isFinished;
                if(isFinished)
                    _signAnim.StartAnimation();
                else
                    _signAnim.StopAnimation();
            }
        }

        /// <summary>
        /// Replacing the quest triggers a full invalidate so the next update reflects the new data.
        /// </summary>
        public void SetQuest(TextQuestData questData)
        {
            this.questData = questData;
            Invalidate();
        }
    }
}
