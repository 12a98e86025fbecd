using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The owner throws a net on the target: the target is hurt and stays stunned under the net.
    /// </summary>
    public class HuntsmanCmd : AbilityCmd
    {
        public HuntsmanCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                addAction(GameEnum.eAnims.HUNTSMAN, 0, null, typeof(HuntsmanAction));
                return true;
            }

            if (target != null)
            {
                target.Net(true);
                target.Stun(true);
            }
            return false;
        }
    }
}
