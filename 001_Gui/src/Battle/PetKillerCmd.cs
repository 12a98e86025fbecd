/*
 * Hit command that forces the owner to move to the target and back again. It tags each hit action
 * it builds with the effect_petKiller effect name through the action's parameters.
 */
using Logic;
using Battle;
using GameUtils;
using Geom2d;
using BattleSerializer;

namespace Battle
{
    public class PetKillerCmd : HitCmd
    {
        public PetKillerCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) 
        {
			forceMove = true;
			forceMoveBack = true;
        }

        protected override UnitAction createHitAction(HitSerializer hit, GameEnum.eAnims hitAnim)
        {
            UnitAction action = base.createHitAction(hit, hitAnim);
            if (action != null)
            {
                // The base action may carry no parameters, so a fresh set is created before Add is
                // called.
                if (action.actionParams == null)
                {
                    action.actionParams = IDataParams.Create;
                }
                action.actionParams.Add("effect", "effect_petKiller");
            }
            return action;
        }
    }
}
