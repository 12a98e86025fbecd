/*
 * Plays the pet ability with the cast animation named ghost; all other behaviour comes from
 * PetAbilityCmd.
 */
using Logic;
using Battle;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/** Атака карточка Дракулы призрак 
	 */
	public class DraculaGhost : PetAbilityCmd
	{
		public DraculaGhost(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnim = GameEnum.eAnim_findAnim("ghost");
		}		
	}
}
