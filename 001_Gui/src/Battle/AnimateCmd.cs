/*
 * Has no effect of its own: init only runs the base initialisation and returns false, queuing no
 * actions here.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    public class AnimateCmd : BattleCommand
    {
        public AnimateCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);

            return false;
        }
    }
}
