/*
 * Lets an owner watch several AbstractData objects and receive a change callback from each. Every
 * registered pair becomes a DataInfo that hooks the data's EVENT_CHANGED event once and forwards
 * it to the handler only while its subscribed flag is set. RemoveDataListeners and
 * AddDataListeners toggle that flag for all entries without unhooking the events, and
 * AddDataListeners also fires every handler at once. removeDataToListen and clearAllData unhook
 * entries and drop them for good.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Logic
{
    public class AbstractDataChangeNotifier
    {
        protected class DataInfo
        {
            public AbstractData data;
            public EventDispatcher.dispatchHandlerDelegate handler;
            public bool hasEventListener = false;
            public bool subscribed = false;

            public DataInfo(AbstractData data, EventDispatcher.dispatchHandlerDelegate handler)
            {
                this.handler = handler;
                this.data = data;
            }

            /// <summary>
            /// hasEventListener makes repeated calls hook the event only once; Subscribe runs
            /// either way.
            /// </summary>
            public void addListener()
            {
                if (!hasEventListener && data != null)
                {
                    hasEventListener = true;
                    data.addEventListener(GameEvent.EVENT_CHANGED, _onEvent);
                }
                Subscribe();
            }

            public void removeListener()
            {
                if (hasEventListener && data != null)
                {
                    data.removeEventListener(GameEvent.EVENT_CHANGED, _onEvent);
                    hasEventListener = false;
                }
                Unsubscribe();
            }

            private bool _onEvent(Event evt)
            {
                if ( subscribed )
                    _notify(evt);

                return false;
            }

            /// <summary>
            /// Unhooks before clearing data, because removeListener needs the data reference to
            /// unregister.
            /// </summary>
            public void destroy()
            {
                removeListener();
                data = null;
                handler = null;
            }

            public void notify()
            {
                _notify(new Event(GameEvent.EVENT_CHANGED, data));
            }

            private void _notify(Event evt)
            {
                if (handler != null)
                    handler.Invoke(new Event(GameEvent.EVENT_CHANGED, data));
            }

            public void Subscribe()
            {
                subscribed = true;
            }

            public void Unsubscribe()
            {
                subscribed = false;
            }
        }

        private List<DataInfo> _dataList;

        public AbstractDataChangeNotifier()
        {
        }

        /// <summary>
        /// Null data or a null handler is ignored. Adding the same data twice creates two entries,
        /// each hooked and called on its own. With doIt set, the handler is also called right away
        /// with the current data.
        /// </summary>
        public void addDataToListen(AbstractData data, EventDispatcher.dispatchHandlerDelegate handler, bool doIt = false)
        {
            if (data != null && handler != null)
            {
                DataInfo info = new DataInfo(data, handler);

                if (_dataList == null)
                    _dataList = new List<DataInfo>();

                _dataList.Add(info);

                info.addListener();

                if (doIt)
                    info.notify();
            }
        }

        public void removeDataToListen(AbstractData data)
        {
            if (_dataList == null)
                return;

            // The index advances only when nothing was removed, so the entry shifted into slot i
            // is checked too and every entry for that data is dropped.
            for (int i = 0; i < _dataList.Count; )
            {
                DataInfo info = _dataList[i];
                if (info.data == data)
                {
                    info.destroy();
                    _dataList.RemoveAt(i);
                }
                else
                    i++;
            }
        }

        public void clearAllData()
        {
            if (_dataList == null)
                return;

            foreach (DataInfo info in _dataList)
                info.destroy();

            // Nulling the list lets a later addDataToListen start a fresh one.
            _dataList = null;
        }

        public void AddDataListeners(bool notify)
        {
            if (_dataList == null)
                return;

            foreach (DataInfo info in _dataList)
            {
                info.Subscribe();
                info.notify();
            }
        }

        public void RemoveDataListeners()
        {
            if (_dataList == null)
                return;

            foreach (DataInfo info in _dataList)
                info.Unsubscribe();
        }
    }
}
