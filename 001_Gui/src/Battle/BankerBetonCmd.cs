/*
 * Plays the banker's concrete ability as a battle command. init queues a short idle action on the
 * owner. When that action starts, the command applies all its changes. Then, if there is a target,
 * the target plays the concrete-start animation, is put in concrete, and the owner waits for it.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The banker pours concrete over the target, which stands in the concrete afterwards.
    /// </summary>
    public class BankerBetonCmd : AbilityCmd
    {
        public BankerBetonCmd(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView))
                return false;

            // The concrete begins when this idle action starts, not when it ends.
            UnitAction act = addAction(owner.CurIdleAnim(), 0.1);
            act.addEventListener(GameEvent.ACTION_START, onBeton);
            return true;
        }

        private bool onBeton(Event evt)
        {
            applyAllChanges();
            // With no target, only the changes are applied.
            if (target != null)
            {
                UnitAction act = UnitAction.createAction(target, null, GameEnum.eAnims.BETON_START);
                target.addAction(act);
                target.Beton(true);
                owner.waitUnit(target);
            }
            return true;
        }
    }
}
