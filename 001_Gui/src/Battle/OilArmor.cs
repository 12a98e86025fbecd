using System;
using Logic;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/** наложение карточки Масло Брони
	 */
	public class OilArmor : PetAbilityCmd
	{
		/// <summary>
		/// Armor oil is applied to an ally, with a 0.5 cast hold.
		/// </summary>
		public OilArmor(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			GameEnum.eAnims animType = GameEnum.eAnim_findAnim("armor");
			
			// дистанция до цели для подлета
			float shift = GameUtils.UnitUtils.getShiftOffset(owner, animType);
			if(shift == 0) {
				shift = 50;
			}
			// The protect point is used instead of the hit point, because the target is an ally.
			Vector hitPos = GameUtils.UnitUtils.battleProtectPoint(owner, target, (int)Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, false, hitPos);
				// сам удар
			UnitAction act = addAction(animType, 0, null, typeof(UnitAction));
			// The animation is flipped so that it faces the ally.
			act.flip = true; 			act.useShift = false;
			act.addEventListener(GameEvent.ANIMATION_END, doAction);
			// обратно копыта сложили, фух. Но незабываем не ставить никакой анимации чтоб ждать пока не скажут, в другом месте поставят.
			GameUtils.UnitUtils.startMoving(this, owner, false, true, new Geom2d.Vector());
		}
		
		private bool doAction(Event evt) {
			UnitAction act = evt.owner as UnitAction;
			cast(act);
			
			// A stunned target keeps its current action. Otherwise its action is replaced with
			// SHOW.
			if(!target.stunned) {
				target.stopCurAction(true);
				act = UnitAction.createAction(target, null, GameEnum.eAnims.SHOW, 0, null, typeof(UnitAction));
				target.startAction(act, true);
			}
			return true;
		}
	}
}
