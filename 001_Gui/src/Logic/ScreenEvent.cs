/*
 * Pairs a GameEvent with an optional payload object.
 */
namespace Logic
{
    /** Container for all gui events
     * 
     */
    public class ScreenEvent : Event
    {
        /// <summary>
        /// Untyped payload; receivers must cast it.
        /// </summary>
        public object value;

        /// <summary>
        /// The payload defaults to null.
        /// </summary>
        public ScreenEvent(GameEvent gameEvent)
            : this(gameEvent, null)
        {
        }

        public ScreenEvent(GameEvent gameEvent, object value)
            : base(gameEvent)
        {
            this.value = value;
        }
    }
}
