/*
 * Applies a healing oil. The owner moves to a protect point beside the target, plays the heal
 * animation flipped, and casts the ability when that animation ends. A target that is not stunned
 * then has its current action stopped and immediately starts the show animation; a stunned target
 * keeps its current action.
 */
using System;
using Logic;
using Battle;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/** Атака карточка Ойл Хилл
	 */
	public class OilHeal : PetAbilityCmd
	{
		public OilHeal(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			GameEnum.eAnims animType = GameEnum.eAnim_findAnim("heal");
			
			// дистанция до цели для подлета
			float shift = GameUtils.UnitUtils.getShiftOffset(owner, animType);
			// An offset of zero falls back to 50 units.
			if(shift == 0) {
				shift = 50;
			}
			Vector hitPos = GameUtils.UnitUtils.battleProtectPoint(owner, target, (int)Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, false, hitPos);
				// сам удар
			UnitAction wheel = addAction(animType, 0, null, typeof(UnitAction));
			wheel.flip = true; wheel.useShift = false;
			wheel.addEventListener(GameEvent.ANIMATION_END, doAction);
		}
		
		private bool doAction(Event evt) {
			UnitAction act = evt.owner as UnitAction;
			cast(act);
			
			if(!target.stunned) {
				target.stopCurAction(true);
				act = UnitAction.createAction(target, null, GameEnum.eAnims.SHOW, 0, null, typeof(UnitAction));
				target.startAction(act, true);
			}
			return true;
		}
	}
}
