/*
 * Ability command that queues the pet poison animation when base initialisation succeeds. If it
 * fails, it applies the target's recorded changes directly and returns false.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class PetPoisonCmd : AbilityCmd
    {
        public PetPoisonCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                addAction(GameEnum.eAnims.PET_POISON, 0, null, typeof(PetPoisonAction));
                return true;
            }
            else
            {
                // In the fallback no action is queued, so this keeps the target's state matching
                // the recorded result.
                ChangesSerializer ch = cmdData.findChanges(target.Id);
                if(ch != null)
                {
                    target.applyChanges(ch, true);
                }
                return false;
            }
        }
    }
}
