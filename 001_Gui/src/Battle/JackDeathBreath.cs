/*
 * Plays Jack's death breath. init queues the SOUL_REAPER action on the owner with useShift off.
 * Only when its animation ends are the changes applied, while their units play the hurt animation.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// Jack breathes death; the units of the changes are hurt when the breath ends.
    /// </summary>
    public class JackDeathBreath : AbilityCmd
    {
        public JackDeathBreath(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView))
                return false;

            UnitAction act = addAction(GameEnum.eAnims.SOUL_REAPER, 0, null, typeof(UnitAction));
            act.useShift = false;
            // The handler is bound to the end of the animation, so the hurt follows the whole
            // breath.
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
