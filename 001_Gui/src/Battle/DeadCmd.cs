/*
 * Marks the owner's death: it dispatches UNIT_DEAD, lowers the owner's y position a little and
 * refreshes the arena's z-order.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    public class DeadCmd : BattleCommand
    {
        public DeadCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);

            if (owner != null)
            {
                owner.dispatchEvent(new BattleUnitEvent(GameEvent.UNIT_DEAD, this));
                // Pets move down by 3 and other units by 2, so a hero at y 100 ends at 98. The
                // z-order update follows the position change.
                int yShift = owner.isPet() ? 3 : 2;
                owner.SetCurPos(owner.CurPos.x, owner.CurPos.y - yShift);
                battle.battleArena.updateUnitsZOrder();
            }


            return false;
        }
    }
}
