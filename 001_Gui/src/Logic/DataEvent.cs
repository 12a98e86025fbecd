namespace Logic
{
    /// <summary>
    /// Game event of type Data carrying a payload; subType says what kind of data changed.
    /// </summary>
    public class DataEvent : Event
    {
        public DataEvent.SubType subType;
        public DataEvent(DataEvent.SubType subType, object data) : base(GameEvent.Data)
        {
            this.Data = data;
            this.subType = subType;
        }

        public object Data
        {
            get;
            set;
        }

        public enum SubType
        {
            UNKNOWN,
            FACTORIES,
            CARS,
            PROMO_EVENTS,
            SPECIAL_OFFER,
            ITEM,
            INVENTORY_CHANGED,
            YOU_LOST
        }
    }
}

public static class DataEventExtensions
{
    /// <summary>
    /// Tells the data's listeners that the data changed in the given way; they read what they show
    /// again.
    /// </summary>
    public static void notify(this Logic.AbstractData data, Logic.DataEvent.SubType type)
    {
        data.notify(Logic.AbstractData.NOTIFY_ALL);
    }
}
