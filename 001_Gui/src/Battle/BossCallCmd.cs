using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The owner calls the boss: every act label hits the next unit of the changes and the target
    /// is frightened.
    /// </summary>
    public class BossCallCmd : AbilityCmd
    {
        public BossCallCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                addAction(GameEnum.eAnims.BOSS_CALL, 0, null, typeof(BossCallAction));
                return true;
            }
            return false;
        }
    }
}
