/*
 * Behaves as StarFallCmd except for the hurt animation, which the constructor sets to
 * HELL_RIDER_HURT after the base constructor runs.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;

namespace Battle
{
    public class HellRiderCmd : StarFallCmd
    {
        public HellRiderCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, type, owner, target, cmdData)
        {
            hurtAnim = GameEnum.eAnims.HELL_RIDER_HURT;
        }
    }
}
