using Logic;

namespace Chat
{
    /// <summary>The chat client's events under the names the chat bar listens for.</summary>
    public static class GlobalChatEvents
    {
        /// <summary>The history of a room changed; data is the room id.</summary>
        public const GameEvent CHAT_HISTORY = GameEvent.CHAT_HISTORY_CLEARED;
        /// <summary>A public message arrived (clan rooms included); data is the ChatMessage.</summary>
        public const GameEvent CHAT_MESSAGE_ANY = GameEvent.CHAT_SEND_PUBLIC;
        public const GameEvent CHAT_CLAN_MESSAGE = GameEvent.CHAT_SEND_PUBLIC;
        public const GameEvent CHAT_PRIVATE_MESSAGE = GameEvent.CHAT_SEND_PRIVATE;
    }
}
