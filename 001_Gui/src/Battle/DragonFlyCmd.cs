/*
 * Overrides the hit command's steps so the owner moves to a hit point by the target and plays the
 * DRAGON_FLY kick there. forceMoveBack, set in the constructor, applies to this command.
 */
using System;
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// Dragon fly: the owner runs to the target, hits with a flying kick and runs back.
    /// </summary>
    public class DragonFlyCmd : HitCmd
    {
        public DragonFlyCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData)
        {
            forceMoveBack = true;
        }

        protected override void createMoving(HitSerializer hit, WeaponProto proto)
        {
            // The animation's shift offset is made positive and cut to an int, then passed as the
            // offset of the hit point.
            int offset = (int)Math.Abs(GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.DRAGON_FLY));
            Geom2d.Vector target_pos = GameUtils.UnitUtils.battleHitPoint(owner, target, offset);
            GameUtils.UnitUtils.startMoving(this, owner, true, false, target_pos);
        }

        protected override UnitAction createHitAction(HitSerializer hit, GameEnum.eAnims hitAnim)
        {
            // The hit action gets the command data and noMove set to true, so createMoving does
            // the moving.
            return addAction(GameEnum.eAnims.DRAGON_FLY, 0, IDataParams.Create.Add("data", cmdData).Add("noMove", true), typeof(HitAction));
        }
    }
}
