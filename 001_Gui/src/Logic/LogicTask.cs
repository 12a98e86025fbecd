/*
 * Base for scheduled tasks: canHandle admits a task while its type is not executing and it is not
 * being removed, handleTask marks it running on the first call, and removeTask notifies the owner
 * through the callback before clearing the running state. Each subclass decides where
 * isTypeTaskExecuting is stored, and so which tasks block one another.
 */
using GameUtils;

namespace Logic
{
    public abstract class LogicTask
    {
        public static uint BLOCK_LOAD_RESOURCES = CFlags.sSetBit(0);

        protected CFlags _flags = new CFlags();

        public delegate void taskRemovingDelegate(LogicTask task);

        private taskRemovingDelegate _removingCallback;

        protected LogicTask()
        {
        }

        public bool isRuning
        {
            get;
            set;
        }

        public bool isRemoving
        {
            get;
            set;
        }

        public TaskManager owner
        {
            get; 
            set;
        }

        public void setRemovingCallback(taskRemovingDelegate callback)
        {
            _removingCallback = callback;
        }

        public abstract bool isTypeTaskExecuting
        {
            get;
            set;
        }

        public virtual bool canHandle()
        {
            return !isTypeTaskExecuting && !isRemoving;
        }

        public virtual bool handleTask()
        {
            // A task being removed reports true here, and subclasses return at once on that.
            if(isRemoving)
                return true;

            if (!isRuning)
            {
                isTypeTaskExecuting = true;
                isRuning = true;
            }

            return false;
        }

        public virtual void removeTask()
        {
            if (isRemoving)
                return;

            // Without a callback nothing changes: the task is not marked removing and its type
            // flag stays set.
            if (_removingCallback != null)
            {
                _removingCallback(this);   // remove from owner list

                if (isRuning)
                {
                    isTypeTaskExecuting = false;
                    isRuning = false;
                }

                // Set after the callback, so a repeated call returns early.
                isRemoving = true;
            }
            else 
            {
                Log.e("Removing callback is null");
            }
        }

        public virtual void update()
        {
        }
        
        internal bool hasFlags(uint flags)
        {
            return _flags.Is(flags);
        }
    }
}
