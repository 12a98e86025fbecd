/*
 * Ability command that, when base initialisation succeeds, queues a 0.1 idle step. That step runs
 * as a ResurrectAction carrying the effect_resurrect name. Otherwise it queues nothing and returns
 * false.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class ResurrectCmd : AbilityCmd
    {
        public ResurrectCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                addAction(GameEnum.eAnims.IDLE, 0.1f, IDataParams.Create.Add("name", "effect_resurrect"),typeof(ResurrectAction));
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
