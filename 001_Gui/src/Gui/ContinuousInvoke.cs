/*
 * Runs a set of polled Func<bool> functions once per Invoke call and keeps each one while it
 * returns true. Additions and removals go through includeQueue and excludeQueue and are applied
 * only at the start of the next Invoke, so the functions list is not changed while it is being
 * iterated, even by callbacks that enqueue or dequeue. A function that returns false, or is passed
 * to Dequeue, is dropped on the following Invoke, and any completion callback registered with it
 * runs at that point.
 */
using System.Collections.Generic;

namespace Gui
{
    static public class ContinuousInvoke
    {
        /// <summary>
        /// Active functions, run in insertion order.
        /// </summary>
        private static readonly LinkedList<System.Func<bool>> functions = new LinkedList<System.Func<bool>>();
        /// <summary>
        /// Keyed by the function delegate. Dictionary.Add throws if the same delegate is enqueued
        /// again with a callback before its earlier entry is removed.
        /// </summary>
        private static readonly Dictionary<object, System.Action> callbacks = new Dictionary<object, System.Action>();
        private static readonly Queue<System.Func<bool>>         includeQueue = new Queue<System.Func<bool>>();
        private static readonly Queue<System.Func<bool>>         excludeQueue = new Queue<System.Func<bool>>();

        public static void Invoke()
        {
            while(includeQueue.Count > 0)
            {
                System.Func<bool> function = includeQueue.Dequeue();
                functions.AddLast(function);
            }
            // Removals run after additions, so a function enqueued and dequeued before the same
            // Invoke never runs.
            while(excludeQueue.Count > 0)
            {
                System.Func<bool> function = excludeQueue.Dequeue();
                functions.Remove(function);
                System.Action callback = null;
                if(callbacks.TryGetValue(function, out callback))
                {
                    callbacks.Remove(function);
                    callback();
                }
            }
            for(var node = functions.First; node != null; node = node.Next)
            {
                System.Func<bool> function = node.Value;
                // A false result means the function is finished. It stays in the list for the rest
                // of this pass and is removed on the next Invoke.
                if(!function())
                {
                    excludeQueue.Enqueue(function);
                }
            }
        }

        public static int Count()
        {
            // Counts only active functions; those still waiting in includeQueue are not counted.
            return functions.Count;
        }

        public static System.Func<bool> Enqueue(System.Func<bool> func)
        {
            return Enqueue(func, null);
        }

        public static System.Func<bool> Enqueue(System.Func<bool> func, System.Action callback)
        {
            if(func != null)
            {
                includeQueue.Enqueue(func);
                if (callback != null)
                {
                    callbacks.Add(func, callback);
                }
            }
            // Returns the same delegate so the caller can later pass it to Dequeue. A null func is
            // ignored and returned as is.
            return func;
        }

        public static void Dequeue(System.Func<bool> func)
        {
            if(func != null)
            {
                excludeQueue.Enqueue(func);
            }
        }
    }
}
