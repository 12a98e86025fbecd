/*
 * Shows the weapon ability through showWeaponAbility when the hurt action starts. createHurtEffect
 * only registers that ACTION_START listener and does nothing for a null action.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    internal class WpnSleep : WeaponAbilityCmd
    {
        public WpnSleep(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, owner, target, cmdData)
        {
        }

        public override void createHurtEffect(UnitAction hurt)
        {
            if (hurt != null)
                hurt.addEventListener(GameEvent.ACTION_START, onHurtStart);
        }

        private bool onHurtStart(Logic.Event evt)
        {
            showWeaponAbility();
            return true;
        }
    }
}
