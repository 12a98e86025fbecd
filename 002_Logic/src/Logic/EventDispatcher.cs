using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// Keeps handlers per GameEvent kind and calls them on dispatchEvent, in the order they were
    /// added. A handler is kept once per kind (adding it again changes nothing). Handlers may add or
    /// remove handlers while an event is dispatched; the change counts from the next event.
    /// </summary>
    public class EventDispatcher : IEventDispatcher
    {
        /// <summary>The return value is not used by the dispatcher.</summary>
        public delegate bool dispatchHandlerDelegate(Event evt);

        private readonly object mOwner;
        private Dictionary<GameEvent, List<dispatchHandlerDelegate>> mHandlers;
        private string mDebugInfo;

        public EventDispatcher()
        {
            mOwner = this;
        }

        /// <summary>Events dispatched here name <paramref name="owner"/> as their owner.</summary>
        public EventDispatcher(object owner)
        {
            mOwner = owner ?? this;
        }

        public int handlersNumber
        {
            get
            {
                int n = 0;
                if (mHandlers != null)
                    foreach (List<dispatchHandlerDelegate> list in mHandlers.Values)
                        n += list.Count;
                return n;
            }
        }

        public void addEventListener(GameEvent gameEvent, dispatchHandlerDelegate handler)
        {
            if (handler == null)
                return;
            if (mHandlers == null)
                mHandlers = new Dictionary<GameEvent, List<dispatchHandlerDelegate>>();
            List<dispatchHandlerDelegate> list;
            if (!mHandlers.TryGetValue(gameEvent, out list))
                mHandlers[gameEvent] = list = new List<dispatchHandlerDelegate>();
            if (!list.Contains(handler))
                list.Add(handler);
        }

        public void removeEventListener(GameEvent gameEvent, dispatchHandlerDelegate handler)
        {
            List<dispatchHandlerDelegate> list;
            if (mHandlers != null && mHandlers.TryGetValue(gameEvent, out list))
            {
                list.Remove(handler);
                if (list.Count == 0)
                    mHandlers.Remove(gameEvent);
            }
        }

        public bool hasEventListener(GameEvent gameEvent, dispatchHandlerDelegate handler)
        {
            List<dispatchHandlerDelegate> list;
            return mHandlers != null && mHandlers.TryGetValue(gameEvent, out list) && list.Contains(handler);
        }

        public bool hasEventListeners(GameEvent gameEvent)
        {
            return mHandlers != null && mHandlers.ContainsKey(gameEvent);
        }

        public void clearHandlers()
        {
            mHandlers = null;
        }

        public void clearHandlers(GameEvent gameEvent)
        {
            if (mHandlers != null)
                mHandlers.Remove(gameEvent);
        }

        /// <summary>Sets evt.owner to this dispatcher's owner and calls the handlers of evt.gameEvent.</summary>
        public void dispatchEvent(Event evt)
        {
            List<dispatchHandlerDelegate> list;
            if (evt == null || mHandlers == null || !mHandlers.TryGetValue(evt.gameEvent, out list))
                return;
            evt.owner = mOwner;
            foreach (dispatchHandlerDelegate handler in list.ToArray())
                handler(evt);
        }

        public void setDispatcherDebugInfo(string info)
        {
            mDebugInfo = info;
        }

        public override string ToString()
        {
            return mDebugInfo ?? base.ToString();
        }
    }
}
