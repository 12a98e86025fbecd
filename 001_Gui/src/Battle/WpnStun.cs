/*
 * Shows the weapon ability when the hurt action starts, like the sleep command. Here, though,
 * createHurtEffect first calls applyAllChanges and then registers the ACTION_START listener. With
 * a null hurt action it does neither.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    internal class WpnStun : WeaponAbilityCmd
    {
        public WpnStun(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, owner, target, cmdData)
        {
        }

        public override void createHurtEffect(UnitAction hurt)
        {
            if (hurt != null)
            {
                applyAllChanges();

                hurt.addEventListener(GameEvent.ACTION_START, onHurtStart);
            }
        }

        private bool onHurtStart(Logic.Event evt)
        {
            showWeaponAbility();
            return true;
        }
    }
}
