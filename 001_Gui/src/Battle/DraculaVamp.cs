using System;
using Logic;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/** Атака карточка Дракулы наносит урон и забирает все здоровье у цели
	 */
	public class DraculaVamp : PetAbilityCmd
	{
		public DraculaVamp(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			GameEnum.eAnims animType = GameEnum.eAnim_findAnim("attack2");
			// дистанция до цели для подлета
			float shift = GameUtils.UnitUtils.getShiftOffset(owner, animType);
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(shift));
			// The last argument, 1, is passed only on the approach, not on the return.
			GameUtils.UnitUtils.startMoving(this, owner, true, true, hitPos, 1);
				// сам удар
			UnitAction poke = addAction(animType);
			poke.useShift = false;
			poke.addEventListener(GameEvent.ANIMATION_END, doAction);
			// обратно копыта сложили, фух. Но незабываем не ставить никакой анимации чтоб ждать пока не скажут, в другом месте поставят.
			GameUtils.UnitUtils.startMoving(this, owner, true, true, new Geom2d.Vector());
		}
		
		private bool doAction(Event evt) {
			if(target != null) {
				// Changes are applied before the VAMP_HURT reaction is queued, so health has
				// already changed when it plays.
				apply();
				UnitAction act = UnitAction.createAction(target, null, GameEnum.eAnims.VAMP_HURT);
				target.addAction(act);
			}
			return true;
		}
	}
}
