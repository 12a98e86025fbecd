/*
 * Adds new buffs to the battle. It first applies any listed unit changes. It then records each
 * buff on the battle controller with its id, target and turn count, and attaches it to the target
 * unit. Everything happens inside init, which always returns false.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    public class BuffsCmd : BattleCommand
    {
        public BuffsCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base(battle, type, owner, target, cmdData)
        {
        }
        
        public override bool init(bool fastView)
        {
            base.init(fastView);

            BuffsCmdSerializer cd = this.cmdData as BuffsCmdSerializer;
            if (cd != null)
            {
                if (cd.changes != null && cd.changes.Count > 0)
                {
                    foreach (ChangesSerializer ch in cd.changes)
                    {
                        BattleUnit u = battle.getUnit(ch.id);
                        if (u != null)
                            u.applyChanges(ch, fastView);
                    }
                }
                if (cd.buffs != null && cd.buffs.Count > 0)
                {
                    foreach (BuffSerializer buff in cd.buffs)
                    {
                        // The battle-level record is made even when the target id matches no unit;
                        // only the unit-level addBuff is skipped then.
                        battle.addBuff(buff.buffId, buff.target, buff.turns);

                        BattleUnit target = battle.getUnit(buff.target);
                        if (target != null)
                            target.addBuff(buff, this);
                    }
                }
            }
            
            return false;
        }
    }
}
