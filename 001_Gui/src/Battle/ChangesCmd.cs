/*
 * Applies one change record to the owner. In fast view it applies immediately; otherwise it queues
 * an ApplyChangesAction whose animation depends on whether the change hurts the unit. init returns
 * false in both modes.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    internal class ChangesCmd : BattleCommand
    {
        public ChangesCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);

            if (owner != null && cmdData != null)
            {
                BattleSerializer.ChangesCmdSerialzer cmd = this.cmdData as BattleSerializer.ChangesCmdSerialzer;
                if (cmd != null && cmd.change != null)
                {
                    if (!fastView)
                        _addChangesAction(cmd.change);
                    else
                        owner.applyChanges(cmd.change, fastView);
                }
            }

            return false;
        }

        private void _addChangesAction(BattleSerializer.ChangesSerializer ch)
        {
            GameEnum.eAnims anim = owner.CurIdleAnim();
            double dt = 0.5;
            // A hurting change plays a hurt animation with dt 0: DISARMED_HURT when the change
            // sets disarmed, HURT otherwise. Any other change uses the idle animation with dt 0.5.
            if (ch.isHurted(owner.hitPoints))
            {
                anim = owner.CurHurtAnim(ch.disarmed ? GameEnum.eAnims.DISARMED_HURT : GameEnum.eAnims.HURT);
                dt = 0;
            }

            addAction(anim, dt, IDataParams.Create.Add("change", ch), typeof(ApplyChangesAction));
        }
    }
}
