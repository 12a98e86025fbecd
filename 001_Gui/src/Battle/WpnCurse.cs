/*
 * Weapon ability that, when the hurt reaction starts, shows the ability and starts the curse
 * effect on the target's hero object with calibrate set.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class WpnCurse : WeaponAbilityCmd
    {
        public WpnCurse(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, owner, target, cmdData) { }

        public override void createHurtEffect(UnitAction hurt)
        {
			// Nothing is registered when there is no hurt action.
			if(hurt != null)
			{
				hurt.addEventListener(GameEvent.ACTION_START, onHurtStart);
            }
        }
		
        private bool onHurtStart(Event evt)
        {
            showWeaponAbility();
			
            target.HeroObject.StartEffect("effect_curse", false, null, IDataParams.Create.Add("calibrate", true));
			return true;
        }
    }
}
