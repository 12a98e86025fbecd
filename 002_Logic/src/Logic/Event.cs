namespace Logic
{
    /// <summary>
    /// An event of one GameEvent kind. owner is the object that sent it: EventDispatcher.dispatchEvent
    /// sets it to the dispatcher's owner; an event handed to a handler directly carries the owner
    /// given here.
    /// </summary>
    public class Event
    {
        public GameEvent gameEvent;
        public object owner;

        public Event(GameEvent gameEvent)
        {
            this.gameEvent = gameEvent;
        }

        public Event(GameEvent gameEvent, object owner)
        {
            this.gameEvent = gameEvent;
            this.owner = owner;
        }

        public override string ToString()
        {
            return GetType().Name + "(" + gameEvent + ")";
        }
    }
}
