/*
 * Applies a dirtying oil. The owner moves to a hit point and plays the animation named by the
 * constructor argument. When it ends, the ability is cast, the target is marked with Ditry, its
 * current action is stopped and its hurt animation is queued. The base cast listeners are replaced
 * by an empty override, and showPetAbility is hooked to the attack's cast start instead.
 */
using System;
using Logic;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/** наложение карточки Масло Грязнули
	 */
	public class OilDirty : PetAbilityCmd
	{
		private string _animName;
		
		public OilDirty(string animName, BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.1;
			_animName = animName;
		}		

		protected override void addAbilityActions(BattleCommand curAction) {
			GameEnum.eAnims animType = GameEnum.eAnim_findAnim(_animName);
			
			// дистанция до цели для подлета
			float shift = GameUtils.UnitUtils.getShiftOffset(owner, animType);
			// An offset of zero falls back to 50; the absolute value is used in any case.
			if(shift == 0) {
				shift = 50;
			}
			Vector hitPos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(shift));
			GameUtils.UnitUtils.startMoving(this, owner, true, false, hitPos);
				// сам удар
			UnitAction Act = addAction(animType);
			Act.useShift = false;
			Act.addEventListener(GameEvent.ANIMATION_END, doAction);
			Act.addEventListener(GameEvent.CAST_START, showPetAbility);
		}
		
		protected override void addCastListeners(UnitAction act)
		{

		}
		
		private bool doAction(Event evt) {
			UnitAction act = evt.owner as UnitAction;
			cast(act);	
			
			target.Ditry(true);
			target.stopCurAction(false, false);
			
			act = UnitAction.createAction(target, null, target.CurHurtAnim());
			target.addAction(act);
			
			return true;
		}
	}
}
