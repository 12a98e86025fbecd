using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// Weapon ability that, when the hurt reaction starts, shows the ability and freezes the
    /// target. With no hurt action, nothing is registered.
    /// </summary>
    class WpnFreezing : WeaponAbilityCmd
    {
        public WpnFreezing(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, owner, target, cmdData) { }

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
			
			target.Freeze(true);
			return true;
        }
    }
}
