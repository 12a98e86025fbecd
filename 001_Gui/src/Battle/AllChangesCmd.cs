/*
 * Applies a batch of serialized changes to the units they name, passing the view mode on to each
 * unit. It queues no actions of its own, so init always returns false.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    internal class AllChangesCmd : BattleCommand
    {
        public AllChangesCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);

            if (cmdData != null && cmdData.changes != null)
            {
                foreach (ChangesSerializer ch in cmdData.changes)
                {
                    BattleUnit u = battle.getUnit(ch.id);
                    // A change whose id matches no unit in the battle is skipped; the rest of the
                    // batch still applies.
                    if (u == null)
                        continue;

                    u.applyChanges(ch, fastView);
                }
            }

            return false;
        }
    }
}
