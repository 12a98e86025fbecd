using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The owner calls an air strike: the arena shakes, every act label hits the next unit of the
    /// changes and the target is frightened.
    /// </summary>
    public class AirStrikeCmd : AbilityCmd
    {
        public AirStrikeCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                addAction(GameEnum.eAnims.AIRSTRIKE, 0, null, typeof(AirStrikeAction));
                return true;
            }
            return false;
        }
    }
}
