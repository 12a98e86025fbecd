/*
 * Plays an inspire cast with the animation named attack2, a cast time of zero and goodAnimTime of
 * 1. Besides the base listeners, the cast action calls onCast when its animation ends.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
	/**
	 * Способность карточки Выброса Инспирация
	 */
	public class PouringInspire : PetAbilityCmd {
		public PouringInspire(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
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
