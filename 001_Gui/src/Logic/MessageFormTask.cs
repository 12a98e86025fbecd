/*
 * Keeps a message form open as a task: the first handling hooks the form's action handler, so any
 * answer, OK or not, removes the task.
 */
using Gui;

namespace Logic
{
    public class MessageFormTask : LogicTask
    {
        MessageForm _form;

        public MessageFormTask(MessageForm form)
        {
            _form = form;
        }

        static bool _TypeTaskExecuting { get; set; }

        public override bool isTypeTaskExecuting
        {
            get { return _TypeTaskExecuting; }
            set { _TypeTaskExecuting = value; }
        }

        public override bool handleTask()
        {
            if (base.handleTask())
                return true;

            if (_form != null)
            {
                _form.setActionHandler(delegate(bool isOk) { removeTask(); });
                Log.w("task");
                // False keeps the task until the form responds; with no form it returns true.
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
