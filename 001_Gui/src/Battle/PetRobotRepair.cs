/*
 * Plays a field-wide repair. The owner plays the shock animation, and at its end a heal effect
 * starts on the owner and on every other changed unit, with the action waiting for each effect's
 * COMPLETE. The animation-end handler also registers onAct on the same action's ACTION_START, so
 * onAct runs only if that event fires afterwards. onAct applies the owner's changes, then each
 * other unit's, sends each of those units on a zero-vector move and makes the owner wait for it.
 */
using Logic;
using Battle;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/** Способность Карточки Робота - Полный Ремонт в отличии от {@link RobotSpiderRepair} показывает лечение у всех пострадавших на поле
	 */
	public class PetRobotRepair : PetAbilityCmd
	{		
		public PetRobotRepair(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
		: base (battle, owner, target, cmdData)
		{
		}
		
		public override bool init(bool fastView)
		{
			if(!base.init(fastView)) {
				// When the base class declines to play the command, the changes are still applied
				// so the units reach their new state without any animation.
				applyAllChanges();
				return false;
			}
			return true;
		}
		
		protected override void addAbilityActions(BattleCommand curAction) {
			// вознесение	
			UnitAction actRaise = addAction(Logic.GameEnum.eAnims.SHOCK, 0, null, typeof(UnitAction));
			actRaise.actFrame = 10;
			actRaise.addEventListener(GameEvent.ANIMATION_END, doAction);
			
			// на время возвращение к исходной анимации
			UnitAction idleAct = addAction(owner.CurIdleAnim(), 0.1);
		}
		
		private bool doAction(Event evt) {
			UnitAction act = evt.owner as UnitAction;
			createEffect(owner, act);
			if(cmdData != null && cmdData.changes != null) {
				foreach(ChangesSerializer c in cmdData.changes)
				{
					BattleUnit target = battle.getUnit(c.id);
					if(!c.isChanged() || target == null || target == owner)
						continue;
					createEffect(target, act);
				}
			}
			act.addEventListener(GameEvent.ACTION_START, onAct);
			return true;
		}
		
		protected void createEffect(BattleUnit target, UnitAction act) {
			IEventDispatcher clip = target.HeroObject.StartEffect("effect_robot_heal", false, null, IDataParams.Create.Add("calibrate", true));
			act.waitComplete(clip, GameEvent.COMPLETE);
		}
				
		private bool onAct(Event evt) {
			owner.applyChanges(cmdData.findChanges(owner.Id), false);
			if(cmdData != null && cmdData.changes != null) {
				foreach(ChangesSerializer c in cmdData.changes)
				{
					BattleUnit target = battle.getUnit(c.id);
					if(!c.isChanged() || target == null || target == owner)
						continue;
					
					target.applyChanges(c, false);
					
					// Отлет в указанную точку
					GameUtils.UnitUtils.startMoving(null, target, true, true, new Vector());
					owner.waitUnit(target);					
				}
			}
			
			return true;
		}
	}
}
