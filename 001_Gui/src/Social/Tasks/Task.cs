/*
 * Runs tasks one at a time from a static FIFO queue. Schedule creates a task, lets the caller
 * configure it, enqueues it and tries to start the head. InvokeCurrent starts the head only if it
 * is not already running, and passes CompleteCurrent as its completion callback. CompleteCurrent
 * removes the running head and starts the next task. Because the queue is a static field of a
 * generic class, each closed type Task<Q> has its own separate queue.
 */
using System;
using System.Collections;

// System.Action -> A task to do at the end of a task

namespace Social.Tasks
{
    public abstract class Task<Q> where Q : SocialApi
    {
        protected abstract void Invoke(Action callback);

        protected Task()
        {
        }
  
        // Task Management
        // =========================================

        private bool invoking;

        private static readonly Queue taskQueue = new Queue();

        private static void InvokeCurrent()
        {
            if (taskQueue.Count > 0)
            {
                Task<Q> task = (Task<Q>)taskQueue.Peek();

                // The invoking flag keeps a later Schedule call from restarting a head task that
                // is still waiting for its callback.
                if (!task.invoking)
                {
                    task.invoking = true;
                    Log.i("Task <" + task.GetType().Name + "> invoked");
                    try
                    {
                        task.Invoke(CompleteCurrent);
                    }
                    catch (Exception exception)
                    {
                        Log.wtf(exception);
                        // A task that throws synchronously from Invoke is logged and treated as
                        // finished, so the queue moves on.
                        CompleteCurrent();
                    }
                }
            }

        }

        private static void CompleteCurrent()
        {
            if (taskQueue.Count > 0)
            {
                Task<Q> task = (Task<Q>)taskQueue.Peek();

                // Only a head that has been started is removed, so a completion that arrives while
                // the head is idle does nothing.
                if (task.invoking)
                {
                    taskQueue.Dequeue();
                    Log.i("Task <" + task.GetType().Name + "> completed");
                    InvokeCurrent();
                }
            }
        }

        public static void Schedule<T>() where T : Task<Q>, new()
        {
            Schedule<T>(null);
        }

        public static void Schedule<T>(Action<T> configure) where T : Task<Q>, new()
        {
            T task = new T();

            if (configure != null)
            {
                configure(task);
            }

            taskQueue.Enqueue(task);

            InvokeCurrent();
        }

    } // End Class

} // End Namespace
