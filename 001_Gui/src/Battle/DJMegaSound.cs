using System;
using Logic;
using Battle;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/// <summary>
	/// Sound attack: the owner closes to 130 units and hits with FIST.
	/// </summary>
	public class DJMegaSound : PetAbilityCmd
	{
		public DJMegaSound(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			// дистанция до цели для подлета
			int shift = 130;
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, true, hitPos);
				// сам удар
			UnitAction poke = addAction(GameEnum.eAnims.FIST);
			poke.useShift = false;
			// The cast is applied when the fist animation ends. Then the owner returns.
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
