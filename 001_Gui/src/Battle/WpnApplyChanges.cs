/*
 * Weapon ability that applies every recorded change to its unit. This happens immediately in fast
 * view, or later when a hurt effect is requested. init always returns false, whatever the base
 * returns.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class WpnApplyChanges : WeaponAbilityCmd
    {
        public WpnApplyChanges(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
			base.init(fastView);
			if(fastView)
			{
				createCustomEffect();
			}
			return false;
        }
		
		public override void createHurtEffect(UnitAction hurt)
		{
			createCustomEffect();
		}
		
		private void createCustomEffect()
		{
			if (cmdData != null && cmdData.changes != null)
            {
                // Changes whose id matches no unit are skipped.
                foreach (ChangesSerializer ch in cmdData.changes)
                {
                    BattleUnit unit = battle.getUnit(ch.id);
                    if (unit != null)
                    {
                        unit.applyChanges(ch, fastView);
                    }
                }
            }
		}
    }
}
