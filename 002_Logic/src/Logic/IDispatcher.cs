namespace Logic
{
    /// <summary>
    /// UNKNOWN is 0, so an unset GameEvent field or default(GameEvent) reads as UNKNOWN. Every
    /// other member takes an implicit sequential value, so inserting or reordering one renumbers
    /// all members after it. Any numbers already stored or compared then point at different events,
    /// which is why new kinds are safest appended at the end.
    /// </summary>
    public enum GameEvent
    {
        UNKNOWN,
        NET_QUERY_MSG,
        START_CMD_FILL_BARS,
        EVENT_CHANGED,
        EVENT_COMPLETE,
        EVENT_SOUND_COMPLETE,
        EVENT_ADDED,
        EVENT_ADDED_TO_STAGE,
        EVENT_REMOVED,
        EVENT_ENTER_FRAME,
        EVENT_INIT,
        EVENT_OPEN,
        EVENT_UNLOAD,
        EVENT_RESIZE,
        EVENT_SCROLL,
        EVENT_CLUB_REMOVE_PROMO,
        NEW_NOTIFICATION,
        CLEAR_NOTIFICATION,
        GROUP_RESET_COOLDOWN,
        GROUP_PAY_COOLDOWN,
        SCREEN_CLICK,
        SLOT_DOUBLECLICK,
        SCREEN_DOUBLECLICK,
        SCREEN_SCROLL,
        SCREEN_CHANGE,
        SCREEN_STATE_CHANGED,
        SCREEN_ATTACHED,
        SCREEN_DETTACHED,
        SCREEN_DRAGSTART,
        SCREEN_DRAGMOVE,
        SCREEN_DRAGEND,
        SCREEN_SLOTDROP,
        DATA_CHANDED,
        SCREEN_RESIZE,
        SCREEN_OVER,
        SCREEN_OUT,
        SCREEN_SELECTED,
        SCREEN_LINK,
        SCREEN_LIMIT,
        SCREEN_TEXT_CHANGE,
        SCREEN_KEY,
        START_EDIT,
        FINISH_EDIT,
        SLOT_DATA_CHANGED,
        SOURCE_CHANGED,
        SCREEN_FOCUS_IN,
        SCREEN_FOCUS_OUT,
        SCREEN_POS_CHANGE,
        DATA_INITED,
        SHOW_TEXT_START,
        SHOW_TEXT_END,
        BILLING_FINISHED,
        HIDE_TAGS,
        SHOW_TAGS,
        GENERIC_ANIMATION_EVENT,
        HERO_OBJECT_ONLABEL_EVENT,
        HERO_OBJECT_ONFRAME_EVENT,
        ANIMATION_EVENT_PLAYEYES,
        ANIMATION_EVENT_STOPEYES,
        ANIMATION_EVENT_HANDOPEN,
        ANIMATION_EVENT_HIDEWEAPON,
        ANIMATION_EVENT_POSECHANGED,
        ANIMATION_EVENT_STARTED,
        ANIMATION_EVENT_FINISHED,
        ANIMATION_EVENT_SOUND_BALANCE_CHANGED,
        ANIMATION_EVENT_SOUND_ADD,
        ANIMATION_EVENT_SOUND_PLAY,
        /// <summary>
        /// Battle events, from controller changes through unit actions to per-unit state changes.
        /// </summary>
        BATTLE_CONTROLLER_HEROES_CHANGED,
        UNIT_ACTION_EVENT_START,
        UNIT_ACTION_EVENT_ANIM_END,
        UNIT_ACTION_EVENT_DO_ACTION,
        BATTLE_UNIT_EVENT_ACTIONS_END,
        BATTLE_UNIT_EVENT_ADD_TURN,
        BATTLE_UNIT_EVENT_CHARS_CHANGED,
        BATTLE_UNIT_EVENT_HP_CHANGED,
        BATTLE_UNIT_EVENT_MANA_CHANGED,
        BATTLE_UNIT_EVENT_WEAPON_CHANGED,
        BATTLE_UNIT_EVENT_BLOCKED,
        BATTLE_UNIT_EVENT_MISS,
        BATTLE_UNIT_EVENT_DODGE,
        BATTLE_UNIT_EVENT_ABILITY,
        BATTLE_UNIT_EVENT_HIT_BACK,
        BATTLE_UNIT_EVENT_COUNTER_ATTACK,
        BATTLE_UNIT_EVENT_WIN,
        BATTLE_UNIT_EVENT_DEAD,
        BATTLE_UNIT_EVENT_ENTER,
        BATTLE_UNIT_EVENT_LEAVE,
        BATTLE_UNIT_EVENT_UPDATE_ZORDER,
        BATTLE_UNIT_EVENT_START_CAST,
        BATTLE_UNIT_EVENT_END_CAST,
        BATTLE_UNIT_EVENT_START_MANA_SPEND,
        BATTLE_UNIT_EVENT_END_MANA_CHANGE,
        BATTLE_UNIT_EVENT_BUFF_ADD,
        BATTLE_UNIT_EVENT_BUFF_REMOVE,
        BATTLE_UNIT_EVENT_BUFF_APPLIED,
        BATTLE_UNIT_EVENT_BUFF_EXTEND,
        BATTLE_UNIT_EVENT_ITEM_EFFECTS,
        BATTLE_UNIT_EVENT_ANIM_CHANGE,
        /// <summary>
        /// Chat events for messages, rooms, login, connection and history.
        /// </summary>
        CHAT_EVENT_PUBLIC_MSG,
        CHAT_EVENT_PRIVATE_MSG,
        CHAT_EVENT_REMOVE_MSG,
        CHAT_EVENT_REMOVE_SET_MSG,
        CHAT_EVENT_JOIN_ROOM,
        CHAT_EVENT_LEAVE_ROOM,
        CHAT_EVENT_WARNINIG_MSG,
        CHAT_EVENT_ERROR_MSG,
        CHAT_EVENT_LOGIN,
        CHAT_EVENT_ROOM_LIST,
        CHAT_EVENT_CONNECTION,
        CHAT_EVENT_MSG_HIST,
        CHAT_EVENT_SHOW_GAG_PROGRESS,
        /// <summary>
        /// Match-three board events run from here to the end of the enum.
        /// </summary>
        ON_HAND_MATCH,
        ON_AUTO_MATCH,
        BLOCKER_SHOW,
        WAS_COMBO,
        REGULAR_COMBO,
        ON_WORLD_AWAKE,
        ON_WORLD_SLEEP,
        CELL_STOP_CHANGE,
        START_FALLING,
        GAME_FINISHED,
        NO_MORE_MOVES,
        SHINE_STONES,
        LESS_STONE_ACTIVE,
        GAME_UNPAUSED,
        BLOCKS_INCREASED,
        BLOCKS_INCREASING
    }
    public interface IEventDispatcher
    {
        int handlersNumber
        {
            get;
        }
        /// <summary>
        /// Listeners are registered against a single GameEvent kind together with the handler
        /// delegate.
        /// </summary>
        void addEventListener(GameEvent gameEvent, EventDispatcher.dispatchHandlerDelegate handler);
        void removeEventListener(GameEvent gameEvent, EventDispatcher.dispatchHandlerDelegate handler);
        /// <summary>
        /// Checks for one specific handler under the kind; hasEventListeners only asks whether the
        /// kind has any handler.
        /// </summary>
        bool hasEventListener(GameEvent gameEvent, EventDispatcher.dispatchHandlerDelegate handler);
        bool hasEventListeners(GameEvent gameEvent);
        /// <summary>
        /// The no-argument overload clears every kind; the overload taking a GameEvent clears only
        /// that kind.
        /// </summary>
        void clearHandlers();
        void clearHandlers(GameEvent gameEvent);
        /// <summary>
        /// There is no separate kind argument, so the event to route on has to come from the Event
        /// itself.
        /// </summary>
        void dispatchEvent(Event evt);
        void setDispatcherDebugInfo(string info);
    }
}
