/*
 * Wraps caller-supplied delegates as a task: a start predicate gates canHandle, the action runs on
 * the first handleTask, and an optional completion predicate keeps the task alive until update
 * sees it return true and calls removeTask.
 */
using System;

namespace Logic
{
    public sealed class CustomTask : LogicTask
    {
        public string _name;

        Func<bool> _taskStartCondition;
        Action _action;
        Func<bool> _taskCompleteCondition;
        bool _bIgnoreOthers;

        public CustomTask(Func<bool> startCondition, Action action, string name) :
            this(startCondition, action, false, null, name)
        {
        }

        public CustomTask(Func<bool> startCondition, Action action, bool bIgnoreOthers,string name)
            : this(startCondition, action, bIgnoreOthers, null, name)
        {
        }

        public CustomTask(Func<bool> startCondition, Action action, bool bIgnoreOthers, Func<bool> completeCondition,string name)
        {
            _name = name;
            if (startCondition == null)
                throw new ArgumentNullException("startCondition");

            if (action == null)
                throw new ArgumentNullException("action");

            _taskStartCondition = startCondition;
            _action = action;
            _taskCompleteCondition = completeCondition;
            _bIgnoreOthers = bIgnoreOthers;
        }

        /// <summary>
        /// A counter rather than a flag, because several tasks created with bIgnoreOthers can run
        /// at once: if two start the count is 2, and after one is removed it is 1, so the type
        /// still reports executing.
        /// </summary>
        static int _TypeTaskExecuting { get; set; }

        public override bool isTypeTaskExecuting
        {
            get { return _TypeTaskExecuting != 0; }
            set { _TypeTaskExecuting = value ? _TypeTaskExecuting + 1 : _TypeTaskExecuting - 1; }
        }

        public override bool canHandle()
        {
            // With bIgnoreOthers the base checks, including the executing and removing flags, are
            // skipped and only the start predicate decides.
            return (!_bIgnoreOthers && base.canHandle() || _bIgnoreOthers) && _taskStartCondition != null && _taskStartCondition();
        }

        public override bool handleTask()
        {
            if (base.handleTask())
                return true;

            if (_action != null)
            {
                _action();
            }

            // False when a completion predicate exists, which leaves removal to update.
            return _taskCompleteCondition == null;
        }

        public override void update()
        {
            base.update();
            if (_taskCompleteCondition != null)
            {
                if (_taskCompleteCondition())
                {
                    removeTask();
                }
            }
        }
    }
}
