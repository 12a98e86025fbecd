using Logic;
using Geom2d;
using GameUtils;
using System;

#if AK_ANIMATION
#endif

namespace Battle
{
    public class RoboGirlInspiration : PetAbilityCmd
    {
        public RoboGirlInspiration(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) :
            base(battle, owner, target, cmdData)
        {
			castAnim = GameEnum.eAnim_findAnim("cast_mana");
			castAnimTime = 0.0f;
        }
		
		protected override void addCastListeners(UnitAction act)
		{
			base.addCastListeners(act);
			
			act.addEventListener(GameEvent.ACTION_SHOOT, onCast);
		}

        protected override void addAbilityActions(BattleCommand curAction)
        {
			UnitUtils.startMoving(this, owner, true, true);
        }
    }
}
