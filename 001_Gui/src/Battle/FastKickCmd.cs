/*
 * Overrides the hit command's steps so the owner moves to a hit point by the target and plays the
 * FAST_KICK animation there. forceMoveBack, set in the constructor, applies to this command.
 */
using System;
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// Fast kick: the owner runs to the target, kicks and runs back.
    /// </summary>
    public class FastKickCmd : HitCmd
    {
        public FastKickCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData)
        {
            forceMoveBack = true;
        }

        protected override void createMoving(HitSerializer hit, WeaponProto proto)
        {
            // The FAST_KICK shift offset is made positive and cut to an int, then used as the hit
            // point's offset from the target.
            int offset = (int)Math.Abs(GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.FAST_KICK));
            Geom2d.Vector target_pos = GameUtils.UnitUtils.battleHitPoint(owner, target, offset);
            GameUtils.UnitUtils.startMoving(this, owner, true, false, target_pos);
        }

        protected override UnitAction createHitAction(HitSerializer hit, GameEnum.eAnims hitAnim)
        {
            // The hit action carries the command data and noMove set to true, leaving the approach
            // to createMoving.
            return addAction(GameEnum.eAnims.FAST_KICK, 0, IDataParams.Create.Add("data", cmdData).Add("noMove", true), typeof(HitAction));
        }
    }
}
