/*
 * Plays the pet heal with the cast animation named cast, leaving everything else to PetAbilityCmd.
 */
using Logic;
using BattleSerializer;
using Geom2d;

namespace Battle
{
	/**
	 * Атака карточка Дракулы хилл.
	 * 
	 */
	public class DraculaHeal : PetAbilityCmd
	{
		public DraculaHeal(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base (battle, owner, target, cmdData) {
			castAnim = GameEnum.eAnim_findAnim("cast");			
		}		
	}
}
