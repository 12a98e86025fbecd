/*
 * Runs a callback once it is admitted: canHandle needs the base checks, a CheckState of Common
 * and, if given, a true canHandle callback, and handleTask then calls the update callback and
 * returns true.
 */
namespace Logic
{
    public class UpdateCallbackTask : LogicTask
    {
        public enum CheckState
        {
            Unknown,
            Common
        }
        public delegate bool canHandleCallback();
        public delegate void updateCallback();

        updateCallback _updateCallback;
        canHandleCallback _canHanleCallback;
        /// <summary>
        /// Constructors without a CheckState argument keep Common.
        /// </summary>
        CheckState _checkState = CheckState.Common;

        public UpdateCallbackTask(updateCallback updateFunc)
        {
            _updateCallback = updateFunc;
        }

        public UpdateCallbackTask(canHandleCallback canHandleFunc, updateCallback updateFunc)
        {
            _canHanleCallback = canHandleFunc;
            _updateCallback = updateFunc;
        }

        public UpdateCallbackTask(CheckState checkState, updateCallback updateFunc)
        {
            _checkState = checkState;
            _updateCallback = updateFunc;
        }

        public UpdateCallbackTask(CheckState checkState, canHandleCallback canHandleFunc, updateCallback updateFunc)
        {
            _checkState = checkState;
            _canHanleCallback = canHandleFunc;
            _updateCallback = updateFunc;
        }

        /// <summary>
        /// Protected static, so this class and any subclass that keeps this override share one
        /// executing flag.
        /// </summary>
        protected static bool _TypeTaskExecuting { get; set; }

        public override bool isTypeTaskExecuting
        {
            get { return _TypeTaskExecuting; }
            set { _TypeTaskExecuting = value; }
        }


        public override bool canHandle()
        {
            if (!base.canHandle())
                return false;

            bool res = false;
            // Only Common enables handling; a task built with Unknown never passes canHandle.
            switch (_checkState)
            {
                case CheckState.Common:
                    res = true;
                    break;
            }

            if (res && _canHanleCallback != null)
            {
                // The callback is consulted only after the state check succeeds.
                res = _canHanleCallback();
            }

            return res;
        }

        public override bool handleTask()
        {
            if (base.handleTask())
                return true;
          
            if (_updateCallback != null)
            {
                // The callback runs from handleTask, not from update.
                _updateCallback();
            }
            else
            {
                Log.e("Callback is null");
            }
            // True even when the callback is null, after logging the error.
            return true;
        }
    }
}
