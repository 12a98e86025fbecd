/*
 * When the hurt action starts, this pops up the ability name and starts the "effect_surprise" hurt
 * effect. The hurt action is then made to wait for that effect's EFFECT_END, which ties its
 * completion to the effect. If the effect could not be created, no wait is added.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    internal class WpnSurprize : WeaponAbilityCmd
    {
        public WpnSurprize(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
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
            // The cast relies on evt.owner being the hurt action that createHurtEffect subscribed
            // to.
            UnitAction hurt = (UnitAction)evt.owner;

            createPopupEffect(owner, proto.name);

            IEventDispatcher effect = newHurtEffect("effect_surprise", true, true, false, null);
            if (effect != null)
                hurt.waitComplete(effect, GameEvent.EFFECT_END);

            return true;
        }
    }
}
