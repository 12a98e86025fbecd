/*
 * Pet ability that moves the owner next to the target, plays the cocoon attack and then moves the
 * owner back. When the attack's shoot event fires, the target plays its cocoon-start animation and
 * is switched into the cocoon state.
 */
using System;

using Logic;
using Battle;
using GameUtils;

namespace Battle
{
    public class SpiderCocoon : PetAbilityCmd
    {
        public SpiderCocoon(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : 
            base(battle, owner, target, cmdData)
        {
			castAnimTime = 0.5f;

        }
		
        protected override void addAbilityActions(BattleCommand curAction)
		{
			int offset = (int)Math.Abs(UnitUtils.getShiftOffset(owner, GameEnum.eAnims.COCOON_ATTACK));
			// A zero result falls back to 20. For example, a shift of -35 gives 35 and a shift of
			// 0 gives 20.
			if(offset <= 0)
			{
				offset = 20;
			}
			
			Geom2d.Vector target_pos = UnitUtils.battleHitPoint(owner, target, offset);
			UnitUtils.startMoving(this, owner, true, false, target_pos);
			
			UnitAction act = addAction(GameEnum.eAnims.COCOON_ATTACK);
			// The owner was already moved to the hit point, so the attack's own shift is turned
			// off.
			act.useShift = false;
			act.addEventListener(GameEvent.ACTION_SHOOT, doAction);
			
			UnitUtils.startMoving(this, owner, true, true);
		}
		
        private bool doAction(Event evt)
        {
			if(target != null)
			{
				UnitAction t_act = UnitAction.createAction(target, null, GameEnum.eAnims.COCOON_START);
				target.addAction(t_act);
				target.Cocoon(true);
			}
			
			return true;
        }		
    }
}
