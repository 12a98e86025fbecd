using System;
using Logic;
using Battle;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/**
	* в оригинале Пинки
	*/
	public class ApeFootHit : PetAbilityCmd
	{
		public ApeFootHit(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			// The class has the default 0.5 cast time. It is set here explicitly.
			castAnimTime = 0.5;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			// дистанция до цели для подлета
			float shift = GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.POKE);
			// If the POKE animation gives no offset, the owner stops 50 units from the target.
			if(shift == 0) {
				shift = 50;
			}
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(shift));
			// The approach does not end in idle (the fourth argument is false), so the strike
			// follows right after it.
			GameUtils.UnitUtils.startMoving(this, owner, true, false, hitPos);
			// сам удар
			UnitAction poke = addAction(GameEnum.eAnims.POKE);
			poke.useShift = false;
			// Hit and damage happen when the kick animation ends. After that the owner walks back.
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
