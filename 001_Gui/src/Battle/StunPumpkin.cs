/*
 * Weapon ability that, once the hurt reaction starts, shows the ability and puts the target into
 * its pumpkin state. Nothing is registered if there is no hurt action or no target.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class StunPumpkin : WeaponAbilityCmd
    {
        public StunPumpkin(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, owner, target, cmdData) { }

        public override void createHurtEffect(UnitAction hurt)
        {
			if(hurt != null && target != null)
			{
				hurt.addEventListener(GameEvent.ACTION_START, onHurtStart);
            }
        }
		
        private bool onHurtStart(Event evt)
        {
            showWeaponAbility();
			
			target.Pump(true);
			return true;
        }
		
    }
}
