using System;
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
	/**
	 * Атака карточка Дракулы могильные руки
	 * 
	 */
	public class DraculaGrave : PetAbilityCmd
	{
		/// <summary>
		/// Grave-hands attack with a 0.5 cast hold.
		/// </summary>
		public DraculaGrave(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			GameEnum.eAnims animType = GameEnum.eAnim_findAnim("attack3");
			// The shift offset is used as an absolute value and kept at least 20, so an offset of
			// 5 becomes 20.
			int shift = (int)Math.Abs(GameUtils.UnitUtils.getShiftOffset(owner, animType));
			if(shift < 20) {
				// дистанция до цели для подлета
				shift = 20;
			}
			Geom2d.Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, shift);
			GameUtils.UnitUtils.startMoving(this, owner, true, true, hitPos);
			// сам удар
			UnitAction poke = addAction(animType);
			poke.useShift = false;
			poke.addEventListener(GameEvent.ANIMATION_END, doAction);
			// обратно копыта сложили, фух. Но незабываем не ставить никакой анимации чтоб ждать пока не скажут, в другом месте поставят.
			GameUtils.UnitUtils.startMoving(this, owner, true, true, new Geom2d.Vector());
		}
		
		private bool doAction(Event evt) {
			// This handler does not call cast. It only starts the grave animation and sets the
			// grave state on the target.
			if(target != null) {
				UnitAction act = UnitAction.createAction(target, null, GameEnum.eAnims.GRAVE_START);
				target.addAction(act);
				target.Grave(true);
			}
			return true;
		}
	}
}
