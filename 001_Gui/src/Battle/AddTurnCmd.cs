/*
 * Grants the owner unit an extra turn. It fires an ADD_PRIORITY event on the owner in both view
 * modes; in normal view it also queues an animation and returns true.
 */
using UnityEngine;

using Logic;
using GameUtils;
using BattleSerializer;

namespace Battle
{
    public class AddTurnCmd : BattleCommand
    {
        public AddTurnCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);
            owner.dispatchEvent(new BattleUnitEvent(GameEvent.ADD_PRIORITY, this, null, fastView));
            if (!fastView)
            {
                // Falls back to IDLE with a value of 1 when the unit has no clip or its clip lacks
                // the ADD_TURN animation.
                if (owner.clip != null && owner.clip.IsAnimExist(GameEnum.eAnims.ADD_TURN))
                    addAction(GameEnum.eAnims.ADD_TURN);
                else
                    addAction(GameEnum.eAnims.IDLE, 1);

                return true;
            }
            return false;
        }
    }
}
