namespace Logic
{
    /// <summary>Notify flags of HeroData (AbstractData.notify / isChanged): 2 is the inventory.</summary>
    public static class NotifyEventType
    {
        public const int INVENTORY_CHANGED = 2;
    }

    public static class VarsData
    {
        public static class DataNotifyType
        {
            public const int INVENTORY = NotifyEventType.INVENTORY_CHANGED;
        }
    }

    /// <summary>Group and rank data announce a change through AbstractData.notify.</summary>
    public static class GameDataEvents
    {
        public const GameEvent GROUP_CHANGE = GameEvent.EVENT_CHANGED;
    }

    /// <summary>WarInfoData announces new war info through AbstractData.notify.</summary>
    public static class WarEvents
    {
        public const GameEvent UPDATE_INFO = GameEvent.EVENT_CHANGED;
    }
}
