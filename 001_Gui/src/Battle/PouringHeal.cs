/*
 * Plays a heal cast with the animation named attack2, a cast time of zero and goodAnimTime of 1.
 * It adds an onCast call at the end of the cast animation to the base listeners.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
	/**
	 * Карточка Выброса Хилл
	 */
	public class PouringHeal : PetAbilityCmd {
		public PouringHeal(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnim = GameEnum.eAnim_findAnim("attack2");
			castAnimTime = 0;
			goodAnimTime = 1;
		}
		
		protected override void addCastListeners(UnitAction act)
		{
			base.addCastListeners(act);
			act.addEventListener(GameEvent.ANIMATION_END, onCast);
		}
	}
}
