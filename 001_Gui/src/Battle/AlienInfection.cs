/*
 * Queues a short idle action on the owner. When that action's cast starts, the ability is cast and
 * a facehugger animation is queued on the target. The idle action then waits for the facehugger
 * action to complete before it finishes.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
	/**
	 * Атака буллита Чужой "Инфекция"
	 * 
	 */
	public class AlienInfection : PetAbilityCmd
	{
		public AlienInfection(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
		}		
	
		protected override void addAbilityActions(BattleCommand curAction) {
			// таймер на солидное падение
			UnitAction faceAct = addAction(GameEnum.eAnims.IDLE, 0.1);
			faceAct.addEventListener(GameEvent.CAST_START, doStart);
		}
		
		private bool doStart(Event evt) {
			UnitAction act = evt.owner as UnitAction;
			cast(act);
			
			UnitAction hurtAct = UnitAction.createAction(target, null, GameEnum.eAnim_findAnim("facehugger"));
			if(hurtAct != null) {
				target.addAction(hurtAct);
			}
			act.waitComplete(hurtAct);
			
			return true;
		}
	}
}
