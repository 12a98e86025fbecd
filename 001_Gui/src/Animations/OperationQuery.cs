using System;

/// <summary>
/// Stupid simple class that helps manage an enum for waiting on a mulitple step setup process.
/// When Finish() is called the OnFinish event will get called.  The result query type acts as a 
/// state machine for completing a task.
/// </summary>
namespace Animations
{
    /// <summary>
    /// A new instance is created on each access to Fail, Done or InProgress, so callbacks never
    /// leak between queries.
    /// </summary>
    public class OperationQuery
    {
        public enum ProgressState
        {
            /// <summary>
            /// Something went wrong.
            /// </summary>
            FAIL,

            /// <summary>
            /// The result of the query is not yet known.
            /// </summary>
            INPROGRESS,

            /// <summary>
            /// OnFinish has been called
            /// </summary>
            DONE
        };

        protected OperationQuery(ProgressState result)
        {
            mResult = result;
        }

        private ProgressState mResult;

        public static OperationQuery Fail { get { return new OperationQuery(ProgressState.FAIL); } }
        public static OperationQuery Done { get { return new OperationQuery(ProgressState.DONE); } }
        public static OperationQuery InProgress { get { return new OperationQuery(ProgressState.INPROGRESS); } }

        public ProgressState Progress { get { return mResult; } }

        /// <summary>
        /// Run some code when the task has been completed
        /// </summary>
        /// <param name="action">action to run when OnFinish is hit</param>
        public void WaitForFinish(System.Action action)
        {
            if (mOnFinish == null)
                mOnFinish = action;
            else
                mOnFinish += action;
        }

        /// <summary>
        /// Run some code when the result is done, or if already done run the code now.
        /// </summary>
        /// <param name="action">the action to run.</param>
        public void WaitForFinishOrRunNow(System.Action action)
        {
            // For FAIL or DONE, the action runs immediately and is not kept.
            if (mResult == ProgressState.INPROGRESS)
                WaitForFinish(action);
            else
                action();
        }

        /// <summary>
        /// Lets the query know that the task has finished and will update its state to
        /// done if axction was in progress. Also fire the OnFinish event.
        /// </summary>
        public void Finish()
        {
            // Only the first call in the INPROGRESS state fires the callbacks. A query created as
            // FAIL stays FAIL and fires nothing.
            if (mResult == ProgressState.INPROGRESS)
            {
                mResult = ProgressState.DONE;

                if (mOnFinish != null)
                {
                    mOnFinish();
                    // Cleared after the invoke. If a callback throws, the handlers stay attached,
                    // but the state is already DONE, so they never run.
                    mOnFinish = null;
                }
            }
        }

        private System.Action mOnFinish;
    }
}
