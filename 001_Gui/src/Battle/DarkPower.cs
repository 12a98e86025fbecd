/*
 * Weapon ability whose visuals start with the hurt reaction, not when the command is built. Once
 * that action starts, the owner shows a popup with the ability's proto name and plays the
 * effect_sword_heal effect. The changes are applied after the base effect handling in
 * onEffectAction.
 */
using Logic;
using Battle;
using BattleSerializer;
using GameUtils;

namespace Battle
{
    public class DarkPower : WeaponAbilityCmd
    {
        public DarkPower(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, owner, target, cmdData) { }
		
		public override void createHurtEffect(UnitAction hurt)
        {
			if(hurt != null && target != null)
			{
				// Deferred so the popup and the effect line up with the start of the hurt
				// animation.
				hurt.addEventListener(GameEvent.ACTION_START, _onHurtStart);
            }
        }

        private bool _onHurtStart(Event evt)
        {
            UnitAction action = (UnitAction)evt.owner;
			
			createPopupEffect(owner, proto.name);
			var eff_dispatcher = newHurtEffect("effect_sword_heal", false, true, false, owner);
            if (eff_dispatcher != null)
            {
                // The starting action completes only after the effect's shoot event.
                action.waitComplete(eff_dispatcher, GameEvent.EFFECT_SHOOT);
            }
            return true;
        }
        protected override void onEffectAction()
        {
            base.onEffectAction();
            applyAllChanges();  
        }

    }
}
