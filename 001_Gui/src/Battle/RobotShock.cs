/*
 * Plays the robot stun as an AbilityCmd, passing 100 to the base constructor. The cast is a SHOCK
 * animation run through CastAction. At cast start, an electro effect runs on the owner's clip and
 * a hurt is queued on the target: HURT_ELECTRO for heroes, or the current hurt animation through
 * HurtShockAction for other units. The cast waits for that hurt, and all changes are applied when
 * the hurt animation ends. If base init fails, all changes are applied immediately.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
	// Уникальная атака РОБОТА: Стан
	public class RobotShock : AbilityCmd
	{
		public RobotShock (BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
		: base (battle, 100, owner, target, cmdData)
		{
		}
		
		public override bool init(bool fastView)
		{						
			if(!base.init(fastView)) {
				applyAllChanges();
				return false;
			}
			return true;
		}
		
		protected override UnitAction createCastAction(AbilityProto ability)
		{			
			return addAction(GameEnum.eAnims.SHOCK, 0, null, typeof(CastAction));
		}
		
		protected override void addCastListeners(UnitAction act) {			
			base.addCastListeners(act);
			act.addEventListener(GameEvent.CAST_START, onCastStart);
		}
		
		/**
		 * ПЕРВЫЙ ЗАПУСКАЕМЫЙ ЭФФЕКТ ДЖ...
		 */
		private bool onCastStart(Event evt){
			UnitAction curAction = (UnitAction)evt.owner;
			
			owner.clip.HeroObject.StartEffect("effect_hurt_electro", true, null, 
				IDataParams.Create.Add("calibrate", true));
			
			// !!! СТАВИМ ПЕРВОНАЧАЛЬНЫЙ АНИМ, он запустит эффект удара
			UnitAction.createAction(target, null, target.CurIdleAnim(), 0.5);
			
			UnitAction hurtAction = null;
			
			if(target.isHero())
				hurtAction = UnitAction.createAction(target, null, GameEnum.eAnims.HURT_ELECTRO);
			else
				hurtAction = UnitAction.createAction(target, null, target.CurHurtAnim(), 
					0, null, typeof(HurtShockAction));	
			
			if(hurtAction != null)
			{	
				hurtAction.addEventListener(GameEvent.ANIMATION_END, doAction);
				target.addAction(hurtAction);
				curAction.waitComplete(hurtAction);
			}
			
			return true;

		}
		
		/**
		 * У цели вызываем событие применения изменений
		 */
		private bool doAction(Event evt)
		{
			// Changes are applied here rather than at cast start, so the target's state changes
			// only once its hurt animation has finished.
			applyAllChanges();
			return true;
		}
	}
}
