using System;
using Logic;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/** Атака карточка Кошки Ультразвук, похоже очень сильно укороченный оригинальный дизайн
	 */
	public class CatUltrasound : PetAbilityCmd
	{
		public CatUltrasound(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			// Cast time is 0.5 of extra hold after the hit.
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			GameEnum.eAnims animType = GameEnum.eAnim_findAnim("attack2");
			// дистанция до цели для подлета
			int shift = 50;
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, true, hitPos);
				// сам удар
			UnitAction poke = addAction(animType, 0, null, typeof(UnitAction));
			poke.useShift = false;
			// The effect is applied once the animation finishes, and then the owner returns to its
			// place.
			poke.addEventListener(GameEvent.ANIMATION_END, doAction);
			// обратно копыта сложили, фух. Но незабываем не ставить никакой анимации чтоб ждать пока не скажут, в другом месте поставят.
			GameUtils.UnitUtils.startMoving(this, owner, true, true, new Geom2d.Vector());
		}
		
		private bool doAction(Event evt) {
			UnitAction act = (UnitAction)evt.owner;
			cast(act);
			return true;
		}
	}
}
