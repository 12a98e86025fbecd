using System;
using Logic;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/**
	 * Способность карточки Робо-Герл - Смертельный Луч
	 */
	public class RoboGirlDeathRay : PetAbilityCmd
	{
		public RoboGirlDeathRay(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
			// The target reacts with HURT_ELECTRO instead of the default bad animation.
			badAnim = GameEnum.eAnims.HURT_ELECTRO;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			GameEnum.eAnims animType = GameEnum.eAnim_findAnim("attack2");
			// дистанция до цели для подлета
			float shift = GameUtils.UnitUtils.getShiftOffset(owner, animType);
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, true, hitPos);
				// сам удар
			UnitAction poke = addAction(animType);
			poke.useShift = false;
			// The cast is applied at the end of the ray animation. Then the owner returns.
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
