/*
 * Plays a ram as a fixed sequence of owner actions: a start animation, a run to the hit point with
 * the ram move animation, the ram attack, a run back with the same move animation, and an end
 * animation. When the attack animation ends, the target's hit points are set to the serialized
 * value and its hurt animation is queued.
 */
using System;
using Logic;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/**
	 * Способность карточки Бульл - Адский таран
	 */
	internal class HellRam : PetAbilityCmd
	{
		public HellRam(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
		}

		protected override void addAbilityActions(BattleCommand curAction) {
			addAction(GameEnum.eAnims.HELL_RAM_START);
			float shift = GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.HELL_RAM_ATTACK);
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, false, hitPos, 1, GameEnum.eAnims.HELL_RAM_MOVE);
			UnitAction act = addAction(GameEnum.eAnims.HELL_RAM_ATTACK);
			act.useShift = false;
			act.addEventListener(GameEvent.ANIMATION_END, doAction);
			GameUtils.UnitUtils.startMoving(this, owner, true, true, new Vector(), 1, GameEnum.eAnims.HELL_RAM_MOVE);
			addAction(GameEnum.eAnims.HELL_RAM_END);
		}

		private bool doAction(Event evt) {
			if(target != null) {
				ChangesSerializer ct = cmdData.findChanges((target.Id));
				if(ct != null) {
					// The delta passed is the new HP minus the current HP, so a target at 100 with
					// ct.hp of 70 receives ChangeHP(-30).
					target.ChangeHP(ct.hp - target.hitPoints, true, ct.blockedDamage, ct.armoredDamage, fastView, false);
				}
				UnitAction act = UnitAction.createAction(target, null, target.CurHurtAnim());
				target.addAction(act);
			}
			return true;
		}
	}
}
