using System;
using Logic;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/** Атака карточка Кошки Гипнотический взгляд
	 */
	public class CatHypnoWaves : PetAbilityCmd
	{
		public CatHypnoWaves(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			// The cast has no extra time. The animation end decides the timing.
			castAnimTime = 0;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			GameEnum.eAnims animType = GameEnum.eAnim_findAnim("attack3");
			
			// дистанция до цели для подлета
			int shift = 50;
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, true, hitPos);
				// сам удар
			UnitAction poke = addAction(animType, 0, null, typeof(UnitAction));
			poke.useShift = false;
			// The cast happens on animation end, before the return move.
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
