/*
 * Pet ability that approaches the target using the shift of the attack3 animation, plays that
 * animation, and moves back. When it shoots, the command is applied and the target plays the
 * zombie_hurt animation.
 */
using System;

using Logic;
using Battle;
using GameUtils;

namespace Battle
{
    public class ZombieChainsaw : PetAbilityCmd
    {
        public ZombieChainsaw(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : 
            base(battle, owner, target, cmdData)
        {
        }

        protected override void addAbilityActions(BattleCommand curAction)
		{
			// The animation is looked up by name, and its shift sets the spacing at the target.
			GameEnum.eAnims anim = GameEnum.eAnim_findAnim("attack3");
			float offs = UnitUtils.getShiftOffset(owner, anim);
			Geom2d.Vector target_pos = UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(offs));
			UnitUtils.startMoving(this, owner, true, true, target_pos);
			
			UnitAction action = addAction(anim);
			action.useShift = false;
			action.addEventListener(GameEvent.ACTION_SHOOT, doAction);
			
			UnitUtils.startMoving(this, owner, true, true);
		}
		
        private bool doAction(Event evt)
        {
			// Nothing happens if the event has no owner. Otherwise the changes are applied before
			// the target's hurt is queued.
			if(evt.owner != null)
			{
				apply();
				
				UnitAction action = UnitAction.createAction(target, null, GameEnum.eAnim_findAnim("zombie_hurt"));
				target.addAction(action);
			}
			
			return true;
        }
    }
}
