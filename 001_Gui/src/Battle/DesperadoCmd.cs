using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The owner shoots round the arena: every act label of the animation hits the next unit of the
    /// changes.
    /// </summary>
    public class DesperadoCmd : AbilityCmd
    {
        public DesperadoCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                addAction(GameEnum.eAnims.DESPERADO, 0, null, typeof(AOEAction));
                return true;
            }
            return false;
        }
    }
}
