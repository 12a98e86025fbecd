/*
 * Runs an action with stored arguments once a predicate holds: canHandle adds the predicate to the
 * base checks, and handleTask invokes the action unless the task is already being removed.
 */
using System;

namespace Logic
{
    public sealed class ConditionalInvokeTask : LogicTask
    {
        public delegate bool HandlePredicate();
        public delegate void HandleAction(params object[] callbackArgs);

        HandlePredicate _condition;
        HandleAction _action;
        object[] _actionArgs;

        public ConditionalInvokeTask(HandlePredicate condition, HandleAction action, params object[] actionArgs)
        {
            if (condition == null) throw new ArgumentNullException("condition");
            if (action == null) throw new ArgumentNullException("action");
            _condition = condition;
            _action = action;
            _actionArgs = actionArgs;
        }

        /// <summary>
        /// Static, so all instances share one flag, and only one conditional task passes canHandle
        /// while another is executing.
        /// </summary>
        static bool _TypeTaskExecuting { get; set; }

        public override bool isTypeTaskExecuting
        {
            get { return _TypeTaskExecuting; }
            set { _TypeTaskExecuting = value; }
        }

        public override bool canHandle()
        {
            return base.canHandle() && _condition != null && _condition();
        }

        public override bool handleTask()
        {
            if (!base.handleTask())
            {
                if (_action != null)
                {
                    _action(_actionArgs);
                }
            }
            // Returns true whether or not the action ran.
            return true;
        }
    }
}
