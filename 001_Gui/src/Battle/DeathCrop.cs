using Logic;
using Battle;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/**
	 * Атака карточка Смерти
	 */
	public class DeathCrop : PetAbilityCmd
	{
		/// <summary>
		/// Melee reaping attack with a 0.5 cast hold.
		/// </summary>
		public DeathCrop(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			// дистанция до цели для подлета
			int shift = 20;
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, shift);
			GameUtils.UnitUtils.startMoving(this, owner, true, true, hitPos);
				// сам удар
			UnitAction poke = addAction(GameEnum.eAnims.FIST);
			poke.useShift = false;
			// The effect is applied at the end of the strike, before the return.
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
