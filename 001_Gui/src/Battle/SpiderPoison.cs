/*
 * Pet ability that moves the owner to the target, pokes, and moves back. On the poke's shoot
 * event, the target is marked poisoned and plays its current hurt animation, and then the command
 * is applied.
 */
using System;

using Logic;
using Battle;
using GameUtils;

namespace Battle
{
    public class SpiderPoison : PetAbilityCmd
    {
        public SpiderPoison(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : 
            base(battle, owner, target, cmdData)
        {
			castAnimTime = 0.5f;
        }
		
        protected override void addAbilityActions(BattleCommand curAction)
		{
			float offs = UnitUtils.getShiftOffset(owner, GameEnum.eAnims.POKE);
			// Only an exact zero falls back to 50. A negative shift keeps its size, so -30 gives
			// 30.
			if(offs == 0)
			{
				offs = 50;
			}
			
			Geom2d.Vector target_pos = UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(offs));
			UnitUtils.startMoving(this, owner, true, false, target_pos);
			
			UnitAction act = addAction(GameEnum.eAnims.POKE);
			act.useShift = false;
			act.addEventListener(GameEvent.ACTION_SHOOT, doAction);
			UnitUtils.startMoving(this, owner, true, true);
		}
		
        private bool doAction(Event evt)
        {
			UnitAction act = (UnitAction)evt.owner;
			
			target.Poison(true);
			
			UnitAction t_act = UnitAction.createAction(target, null, target.CurHurtAnim());
			if(t_act != null)
			{
				target.addAction(t_act);
                // The poke does not complete until the target's hurt animation has finished.
                act.waitComplete(t_act);
			}

            apply();
			
			return true;
        }
    }
}
