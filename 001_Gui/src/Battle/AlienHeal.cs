/*
 * Plays a heal cast with the animation named heal and a cast time of zero; besides the base
 * listeners, the cast action calls onCast when its animation ends.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
	/**
	 * Атака буллита Чужой "Хилл"
	 * 
	 */
	public class AlienHeal : PetAbilityCmd
	{
		public AlienHeal(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnim = GameEnum.eAnim_findAnim("heal");
			castAnimTime = 0;
		}		

		protected override void addCastListeners(UnitAction act) {
			base.addCastListeners(act);
			act.addEventListener(GameEvent.ANIMATION_END, onCast);
		}	
	}
}
