using Logic;

namespace Battle
{
    /// <summary>
    /// A battle unit event: cmd is the command (or unit) that caused it, value its data (an
    /// IDataParams, a buff, an ability id…), fastView true when the change is shown without animation.
    /// </summary>
    public class BattleUnitEvent : Event
    {
        public const GameEvent ARENA_APPEAR = GameEvent.ARENA_APPEAR;
        public const GameEvent ARENA_LEAVING = GameEvent.ARENA_LEAVING;
        public const GameEvent BLOCK = GameEvent.BLOCK;
        public const GameEvent CREATE_POPUP = GameEvent.CREATE_POPUP;
        public const GameEvent DODGE = GameEvent.DODGE;
        public const GameEvent HAS_WINNER = GameEvent.Win;
        public const GameEvent MANA_ANIM_EMITTED = GameEvent.UNIT_MANA_CHANGED_FINISHED;
        public const GameEvent MISS = GameEvent.MISS;
        public const GameEvent MOVED = GameEvent.BATTLE__UNIT__ALL_ACTIONS_COMPLETED;
        public const GameEvent USE_ABILITY = GameEvent.ACTION_ACT;

        public object cmd;
        public object value;
        public bool fastView;

        public BattleUnitEvent(GameEvent gameEvent)
            : this(gameEvent, null, null, false)
        {
        }

        public BattleUnitEvent(GameEvent gameEvent, object cmd)
            : this(gameEvent, cmd, null, false)
        {
        }

        public BattleUnitEvent(GameEvent gameEvent, object cmd, bool fastView)
            : this(gameEvent, cmd, null, fastView)
        {
        }

        public BattleUnitEvent(GameEvent gameEvent, object cmd, object value)
            : this(gameEvent, cmd, value, false)
        {
        }

        public BattleUnitEvent(GameEvent gameEvent, object cmd, object value, bool fastView)
            : base(gameEvent)
        {
            this.cmd = cmd;
            this.value = value;
            this.fastView = fastView;
        }
    }
}
