/*
 * An event that carries an untyped parameter array, with helpers that read one slot by index and
 * don't throw when the array is null or shorter than the index.
 */
namespace Animations
{
    using Geom2d;
    public class GenericAnimationEvent : Logic.Event
    {
        /// <summary>
        /// Event of a "notify" command addressed to the symbol itself.
        /// </summary>
        public const int EVENT_THIS_SYMBOL = (int)Logic.GameEvent.GENERIC_ANIMATION_EVENT;

        public GenericAnimationEvent(Logic.GameEvent gameEvent, object[] data)
            : base(gameEvent)
        {
            Data = data;
        }

        public object[] Data { get; protected set; }

        public T TryGetParam<T>(int id) where T : class
        {
            // Gives null when the array is null, too short, holds null in the slot, or holds an
            // object of another type, because the as cast fails without throwing.
            return ((Data != null) && (Data.Length > id)) ? (Data[id] as T) : (null);
        }

        public bool Compare<T>(int id, T value)
        {
            // Uses the stored object's Equals, so a boxed 5 matches the value 5. A missing or null
            // slot gives false, even when value is itself null.
            return ((Data != null) && (Data.Length > id) && (Data[id] != null)) ? Data[id].Equals(value) : false;
        }
    }
}
