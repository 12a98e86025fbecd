/*
 * Plays Jack's nightmare. init queues the NIGHTMARE action on the owner with useShift off. Only
 * when its animation ends are the changes applied, while their units play the fright animation.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// Jack brings a nightmare; the units of the changes are frightened when it ends.
    /// </summary>
    public class JackNightmare : AbilityCmd
    {
        public JackNightmare(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView))
                return false;

            UnitAction act = addAction(GameEnum.eAnims.NIGHTMARE, 0, null, typeof(UnitAction));
            act.useShift = false;
            // The handler is bound to the end of the animation, so the fright follows the whole
            // nightmare.
            act.addEventListener(GameEvent.ANIMATION_END, doAction);
            return true;
        }

        private bool doAction(Event evt)
        {
            animateApplyAllChanges((UnitAction)evt.owner, GameEnum.eAnims.FRIGHT, 0, 0.5);
            return true;
        }
    }
}
