/*
 * Defines an event that carries the outcome of a server request; every instance uses the same
 * RESULT code, so listeners tell outcomes apart by state.
 */
namespace Logic
{
    /// <summary>The result of a server request (ClientMsg), dispatched as NetworkQueryEvent.RESULT.</summary>
    public class NetworkQueryEvent : Event
    {
        public const GameEvent RESULT = GameEvent.NET_QUERY_MSG;

        public enum State
        {
            success,
            fail,
            timeout
        }

        public readonly State state;

        public NetworkQueryEvent(State state)
            : base(RESULT)
        {
            this.state = state;
        }

        /// <summary>
        /// Both fail and timeout read as false.
        /// </summary>
        public bool isSuccess
        {
            get { return state == State.success; }
        }
    }
}
