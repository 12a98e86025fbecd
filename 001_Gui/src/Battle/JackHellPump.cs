using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// Jack rides out of hell on his pumpkin; the units of the changes are hurt when the ride ends.
    /// </summary>
    public class JackHellPump : AbilityCmd
    {
        public JackHellPump(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView))
                return false;

            UnitAction act = addAction(GameEnum.eAnims.HELL_RIDER_HELLOWEEN, 0, null, typeof(UnitAction));
            act.useShift = false;
            act.addEventListener(GameEvent.ANIMATION_END, doAction);
            return true;
        }

        private bool doAction(Event evt)
        {
            animateApplyAllChanges((UnitAction)evt.owner, GameEnum.eAnims.HURT, 0, 0.5);
            return true;
        }
    }
}
