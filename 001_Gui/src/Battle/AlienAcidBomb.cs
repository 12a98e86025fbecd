/*
 * Plays an explosion attack. The base cast action is set to keep its animation running, then an
 * explosion action is queued on the owner. When the explosion animation ends, each changed unit
 * other than the owner gets a hurt action with an acid effect and its ChangesSerializer entry, and
 * the explosion waits for all of those hurts. When the explosion action ends, the owner's
 * alternative death animation is set to the one named death2.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
	/**
	 * Атака буллита Чужой "Взрыв"
	 */
	public class AlienAcidBomb : PetAbilityCmd
	{
		public AlienAcidBomb(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnim = GameEnum.eAnims.DEATH;
		}		
		
		protected override UnitAction createCastAction(AbilityProto ability)
		{
			UnitAction act =  base.createCastAction(ability);
			if(act != null) {
				act.continueAnimation = true;
			}
			return act;
		}			

		protected override void addAbilityActions(BattleCommand curAction) {
			UnitAction act = addAction(GameEnum.eAnim_findAnim("explosion"));
			act.addEventListener(GameEvent.ANIMATION_END, doAction);
			act.addEventListener(GameEvent.ACTION_END, onBoomEnd);
		}
		
		private bool doAction(Event evt) {
			UnitAction act = evt.owner as UnitAction;
			if(cmdData != null && cmdData.changes != null) {
				foreach(ChangesSerializer c in cmdData.changes)
				{
					BattleUnit target = battle.getUnit(c.id);
					// Entries with no change, ids with no unit on the field and the owner itself
					// are skipped, so the bomber never gets its own hurt action.
					if(!c.isChanged() || target == null || target == owner)
						continue;
					
					UnitAction hurtAct = UnitAction.createAction(target, this, target.CurHurtAnim(), 
						badAnimTime, 
						IDataParams.Create.Add("effect", "effect_acid").Add("calibrate", true).Add("cm", true)
							.Add("change", c));
					
					if(hurtAct != null) {
						target.addAction(hurtAct);
						act.waitComplete(hurtAct);
					}
				}
			}
			return true;
		}
		
		private bool onBoomEnd(Event evt) {
			owner.alternativeDeathAnim = GameEnum.eAnim_findAnim("death2");
			return true;
		}
	}
}
