/*
 * Applies an ability's resulting changes to the owner and to every other affected unit. In fast
 * view all changes are applied at once. Otherwise each unit gets an ApplyChangesAction on its own
 * action list, and the owner waits on every other unit, so the consequences play out together.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    public class ApplyAbilityChangesCmd : AbilityCmd
    {
        /// <summary>
        /// Animation and timing for the owner's and the other units' ApplyChangesAction; they
        /// default to IDLE and 0 and are protected so derived commands can set them.
        /// </summary>
        protected int ownerAnimTime = 0;
        protected int otherAnimTime = 0;
        protected GameEnum.eAnims ownerAnim = GameEnum.eAnims.IDLE;
        protected GameEnum.eAnims otherAnim = GameEnum.eAnims.IDLE;

        public ApplyAbilityChangesCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);

            // Nothing happens unless the payload is an AbilitySerializer carrying a change list.
            if (cmdData is BattleSerializer.AbilitySerializer && cmdData.changes != null)
            {
                BattleSerializer.ChangesSerializer ch = cmdData.findChanges(owner.Id);
                if (fastView)
                    owner.applyChanges(ch, fastView);
                else
                    addAction(ownerAnim, ownerAnimTime, IDataParams.Create.Add("change", ch), typeof(ApplyChangesAction));

                foreach (BattleSerializer.ChangesSerializer otherCh in cmdData.changes)
                {
                    BattleUnit target = battle.getUnit(otherCh.id);
                    if (target == null)
                        continue;
                    // The owner's own change was already handled above through findChanges, so
                    // skipping it here keeps it from being applied twice.
                    if (target == owner)
                        continue;

                    if (fastView)
                    {
                        // In fast view the other units' changes are applied directly to each unit.
                        target.applyChanges(otherCh, fastView);
                    }
                    else
                    {
                        UnitAction act = UnitAction.createAction(target, null, otherAnim, otherAnimTime, IDataParams.Create.Add("change", otherCh), typeof(ApplyChangesAction));
                        target.addAction(act);

                        owner.waitUnit(target);
                    }

                }
            }


            // True in normal view, where actions were queued; false in fast view, where everything
            // was applied immediately.
            return !fastView;
        }
    }
}
