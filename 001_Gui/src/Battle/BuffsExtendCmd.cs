/*
 * Extends existing buffs by the given number of turns. It updates both the battle controller's
 * record and whichever unit battle.findBuffUnit reports as holding the buff. It queues nothing and
 * always returns false.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    public class BuffsExtendCmd : BattleCommand
    {
        public BuffsExtendCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);

            BuffsExtendCmdSerializer cd = this.cmdData as BuffsExtendCmdSerializer;
            if (cd != null)
            {
                if (cd.buffs != null && cd.buffs.Count > 0)
                {
                    foreach (BuffExtendSerializer buff in cd.buffs)
                    {
                        battle.extendBuff(buff.buffId, buff.turns);

                        // The holder is looked up by buff id, not taken from the payload; if no
                        // unit holds the buff, only the battle-level record changes.
                        BattleUnit target = battle.findBuffUnit(buff.buffId);
                        if (target != null)
                            target.extendBuff(buff.buffId, buff.turns, this);
                    }
                }
            }

            return false;
        }
    }
}
