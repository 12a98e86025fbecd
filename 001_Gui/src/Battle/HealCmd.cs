/*
 * Plays a heal. init queues the owner's HEAL action as an ApplyCommandAction and returns false if
 * the base init fails. apply applies all the changes once.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The owner heals: the heal animation applies the changes.
    /// </summary>
    public class HealCmd : AbilityCmd
    {
        public HealCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                addAction(GameEnum.eAnims.HEAL, 0, null, typeof(ApplyCommandAction));
                return true;
            }
            return false;
        }

        public override void apply()
        {
            // Returning when already applied keeps the changes from being applied twice if apply
            // is called again.
            if (applied)
                return;

            base.apply();
            applyAllChanges();
        }
    }
}
