/*
 * Adds an electric shock to the base pet cast. When the cast starts, an electro effect runs on the
 * owner. When the cast animation ends, the target gets a hurt action: HURT_ELECTRO for heroes, or
 * the current hurt animation played through HurtShockAction for other units. The cast action waits
 * for that hurt, and the changes are applied at the same moment.
 */
using Logic;

namespace Battle
{
	/**
	 * Атака карточка DJ - Электро Удар
	 *
	 * Добавляет дополнительную анимацию - удар током, при попадании атаки
	 */
	public class DJElectroShock : PetAbilityCmd
	{
		public DJElectroShock(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnimTime = 0.5;
		}		

		protected override void addCastListeners(UnitAction act) {
			base.addCastListeners(act);
			// сам удар
			act.addEventListener(GameEvent.ANIMATION_END, doAction);
			act.addEventListener(GameEvent.CAST_START, onCastStart);
		}
	
		protected bool doAction(Event evt) {
			UnitAction act = (UnitAction)evt.owner;

			UnitAction hurtAction = null;
			
			if(target.isHero())
				hurtAction = UnitAction.createAction(target, null, GameEnum.eAnims.HURT_ELECTRO);
			else
				hurtAction = UnitAction.createAction(target, null, target.CurHurtAnim(), 
					0, null, typeof(HurtShockAction));	
			
			if(hurtAction != null)
			{	
				target.addAction(hurtAction);
				act.waitComplete(hurtAction);
			}
			
			apply();
			
			return true;
		}

		// Эффекта со столба
		protected bool onCastStart(Event evt){
			owner.HeroObject.StartEffect("effect_hurt_electro", true, null, IDataParams.Create.Add("calibrate", true).Add("cm", false).Add("cw", false));
			return true;
		}
	}
}
