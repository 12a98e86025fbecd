/*
 * Only signals a hit-back: init dispatches a HITBACK event on the owner when there is one, queues
 * no actions and returns false.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    public class HitBackMarkerCmd : BattleCommand
    {
        public HitBackMarkerCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);

            if (owner != null)
            {
                owner.dispatchEvent(new BattleUnitEvent(GameEvent.HITBACK, this));
            }

            return false;
        }
    }
}
