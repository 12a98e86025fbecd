/*
 * Weapon ability that applies all changes as soon as a hurt reaction with a target exists. It
 * shows the ability when that reaction starts and creates a bleeding effect on the target.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class WpnBleeding : WeaponAbilityCmd
    {
        public WpnBleeding(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) : base(battle, owner, target, cmdData) { }

        public override void createHurtEffect(UnitAction hurt)
        {
			if(hurt != null && target != null)
			{
                // Changes land here, before the effect is created, not when the hurt starts.
                applyAllChanges();
				
				hurt.addEventListener(GameEvent.ACTION_START, onHurtStart);
				var eff_dispatcher = newHurtEffect("effect_bleeding", true, true, false);
				if(eff_dispatcher != null)
				{
					
					hurt.waitComplete(hurtEffect, GameEvent.EFFECT_SHOOT);
				}
			}
        }
		
        private bool onHurtStart(Event evt)
        {
            showWeaponAbility();
			return true;
        }
    }
}
