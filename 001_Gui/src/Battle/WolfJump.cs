/*
 * Pet ability that moves the owner to the target, pokes, and moves back. On the poke's shoot
 * event, the target's HP is moved to the recorded value and the target plays its current hurt
 * animation.
 */
using System;
using Logic;
using BattleSerializer;

namespace Battle
{
    class WolfJump : PetAbilityCmd
    {
        public WolfJump(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) : base(battle, owner, target, cmdData)
        {
			castAnimTime = 0.5f;
        }

        protected override void addAbilityActions(BattleCommand curAction)
		{
			// There is no zero fallback here, so a zero shift gives a spacing of 0.
			float offs = GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.POKE);

			Geom2d.Vector target_pos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(offs));
			GameUtils.UnitUtils.startMoving(this, owner, true, false, target_pos);
			
			UnitAction act = addAction(GameEnum.eAnims.POKE);
			act.useShift = false;
			act.addEventListener(GameEvent.ACTION_SHOOT, doAction);
			
            GameUtils.UnitUtils.startMoving(this, owner, true, true);
		}
		
		private bool doAction(Event evt)
        {
			if(target != null)
			{
				ChangesSerializer ch = cmdData.findChanges(target.Id);
				if(ch != null)
				{
					// The delta brings HP to the recorded value. For example, recorded 70 against
					// current 100 passes -30, together with the blocked and armored damage.
					target.ChangeHP(ch.hp - target.hitPoints, true, ch.blockedDamage, ch.armoredDamage, fastView, false);
				}
				UnitAction t_act = UnitAction.createAction(target, null, target.CurHurtAnim());
				target.addAction(t_act);
			}
				
			return true;
        }
    }
}
