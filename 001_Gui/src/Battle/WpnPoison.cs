using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// Weapon ability that only shows the ability when the hurt reaction starts. It changes no unit
    /// state itself, and registers nothing without a hurt action.
    /// </summary>
    class WpnPoison : WeaponAbilityCmd
    {
        public WpnPoison(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) : 
    		base(battle, owner, target, cmdData)
        {
        }

        public override void createHurtEffect(UnitAction hurt)
        {
			if(hurt != null)
			{
				hurt.addEventListener(GameEvent.ACTION_START, onHurtStart);
            }
        }

        private bool onHurtStart(Event evt)
        {
            showWeaponAbility();
            return true;
        }
    }
}
