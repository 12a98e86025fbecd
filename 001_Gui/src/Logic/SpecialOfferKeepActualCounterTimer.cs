/*
 * Drives a repeating request for an offer's counter from the server-time event. On Start,
 * ServerTimeCounterTimer subscribes to LogicSession.serverTimeEvent and records the current server
 * time. It raises OnTime once an event's time passes that record plus Timeout, then moves the
 * record forward. Stop unsubscribes and drops every OnTime handler.
 * SpecialOfferKeepActualCounterTimer wraps it with a 30-second repeating timeout that calls
 * SpecialOfferHandler.RequestCounter for one offer.
 */
using System;

namespace Logic
{
    public class ServerTimeCounterTimer
    {
        public event Action<DateTime> OnTime;

        public long Timeout { get; set; }
        public bool Restart { get; set; }
        /// <summary>
        /// A value of -1 marks a stopped timer. Stop resets _currTime to it, and _OnTime ignores
        /// events while it holds.
        /// </summary>
        public bool IsStarted { get { return _currTime > 0L; } }

        private long _currTime = -1L;

        public void Start()
        {
            LogicSession.serverTimeEvent += _OnTime;
            _currTime = global::GameCore.LogicSession.serverTimeL;
        }

        /// <summary>
        /// OnTime is set to null here, so handlers must be added again before a later Start.
        /// </summary>
        public void Stop()
        {
            _currTime = -1L;
            LogicSession.serverTimeEvent -= _OnTime;
            OnTime = null;
        }

        private void _OnTime(DateTime time)
        {
            if (!IsStarted) { return; }

            // The first callback comes only once Timeout has passed since Start, not on the first
            // event.
            if (_currTime + Timeout < LogicSession.DateTimeToUnixTime(time))
            {
                _currTime = global::GameCore.LogicSession.serverTimeL;
                _invokeCallback(time);
            }

            if (!Restart) { Stop(); }
        }

        private void _invokeCallback(DateTime time)
        {
            if (OnTime != null)
            {
                OnTime(time);
            }
        }
    }

    public class SpecialOfferKeepActualCounterTimer
    {
        const long COUNTER_ITEM_REFRESH = 30 *1000L; // 30 seconds

        ServerTimeCounterTimer _timer;

        public SpecialOfferKeepActualCounterTimer()
        {

        }

        /// <summary>
        /// The handler captures the offer id, so each Start polls a single offer. The first request
        /// is sent only after the timeout.
        /// </summary>
        public void Start(int offerId)
        {
            _timer = new ServerTimeCounterTimer();
            _timer.Timeout = COUNTER_ITEM_REFRESH;
            _timer.Restart = true;
            _timer.OnTime += t => { SpecialOfferHandler.RequestCounter(offerId); };
            _timer.Start();
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }

            _timer = null;
        }
    }

}
