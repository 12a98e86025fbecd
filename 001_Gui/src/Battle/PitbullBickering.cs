using System;
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
	/**
	 * Атака карточка Питбуля Баттл Тавбейт 
	 * 
	 */
	public class PitbullBickering : PetAbilityCmd
	{
		/// <summary>
		/// The "attack2" animation is played as a BickeringAction, with a 0.5 cast hold.
		/// </summary>
		public PitbullBickering(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			GameEnum.eAnims animType = GameEnum.eAnim_findAnim("attack2");
			
			// дистанция до цели для подлета
			float shift = GameUtils.UnitUtils.getShiftOffset(owner, animType);
			// If there is no offset, the distance is 50.
			if(shift == 0) {
				shift = 50;
			}
			Geom2d.Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, false, hitPos);
				// сам удар
			UnitAction act = addAction(animType, 0, null, typeof(BickeringAction));
			act.useShift = false;
			
			// обратно копыта сложили, фух. Но незабываем не ставить никакой анимации чтоб ждать пока не скажут, в другом месте поставят.
			GameUtils.UnitUtils.startMoving(this, owner, true, true, new Geom2d.Vector());
		}
	}
}
