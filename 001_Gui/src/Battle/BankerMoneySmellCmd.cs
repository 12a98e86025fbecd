/*
 * Plays the money-smell ability: the overridden cast action shows the money effect, then a 0.1 s
 * idle ApplyCommandAction calls apply, which applies all the changes.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The banker casts the smell of money: the cast shows the money effect, then the changes
    /// apply.
    /// </summary>
    public class BankerMoneySmellCmd : AbilityCmd
    {
        public BankerMoneySmellCmd(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView))
                return false;

            addAction(owner.CurIdleAnim(), 0.1, null, typeof(ApplyCommandAction));
            return true;
        }

        protected override UnitAction createCastAction(AbilityProto ability)
        {
            // The cast is a 1 s IDLE clip; MoneySmellCastAct adds the money effect when it cues.
            return addAction(GameEnum.eAnims.IDLE, 1, null, typeof(MoneySmellCastAct));
        }

        public override void apply()
        {
            // A call made after applied is set does nothing.
            if (applied)
                return;

            base.apply();
            applyAllChanges();
        }
    }
}
