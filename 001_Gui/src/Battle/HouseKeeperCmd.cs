/*
 * Queues the housekeeper's blow in init as a fixed sequence: a move to a hit point by the target,
 * the FIST action, then a second move. It returns false when there is no target. When the fist
 * animation ends, the changes are applied while their units play the hurt animation.
 */
using System;
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The housewife's blow: the owner runs to the target, strikes it and runs back; the stun
    /// comes with the buff.
    /// </summary>
    public class HouseKeeperCmd : AbilityCmd
    {
        public HouseKeeperCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView) && target != null)
            {
                // The FIST shift offset, made positive, sets the hit point's offset from the
                // target.
                float offs = GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.FIST);
                Geom2d.Vector target_pos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(offs));
                GameUtils.UnitUtils.startMoving(this, owner, true, false, target_pos);

                UnitAction act = addAction(GameEnum.eAnims.FIST, 0, null, typeof(UnitAction));
                act.useShift = false;
                act.addEventListener(GameEvent.ANIMATION_END, onHit);

                // This second startMoving differs from the first only in its fourth flag and a
                // zero vector. It is queued after the fist action.
                GameUtils.UnitUtils.startMoving(this, owner, true, true, new Geom2d.Vector());
                return true;
            }
            return false;
        }

        private bool onHit(Event evt)
        {
            animateApplyAllChanges((UnitAction)evt.owner, GameEnum.eAnims.HURT, 0, 0.5);
            return true;
        }
    }
}
