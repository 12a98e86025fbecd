/*
 * Plays the dirt throw. init queues the owner's DIRT action only when the base init succeeds and
 * there is a target; otherwise it returns false. At that action's act event, the changes are
 * applied while their units play the dirt hurt animation.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The owner throws dirt at the target, which plays the dirt hurt.
    /// </summary>
    public class DirtCmd : AbilityCmd
    {
        public DirtCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView) && target != null)
            {
                UnitAction act = addAction(GameEnum.eAnims.DIRT, 0, null, typeof(UnitAction));
                act.addEventListener(GameEvent.ACTION_ACT, onDirt);
                return true;
            }
            return false;
        }

        private bool onDirt(Event evt)
        {
            animateApplyAllChanges((UnitAction)evt.owner, GameEnum.eAnims.DIRT_HURT, 0, 0.5);
            return true;
        }
    }
}
