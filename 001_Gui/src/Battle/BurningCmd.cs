/*
 * Weapon ability that runs when there is both a hurt reaction and a target: it applies every
 * recorded change at once and plays a fire effect on the hurt unit.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class BurningCmd : WeaponAbilityCmd
    {
        public BurningCmd(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, owner, target, cmdData) { }

        public override void createHurtEffect(UnitAction hurt)
        {
			if(hurt != null && target != null)
			{
                applyAllChanges();
				var eff_dispatcher = newHurtEffect("effect_fire", true, true, false);
				if(eff_dispatcher != null)
				{
					// The hurt reaction is made to wait on the effect's shoot event.
					hurt.waitComplete(eff_dispatcher, GameEvent.EFFECT_SHOOT);
				}
			}
        }
    }
}
