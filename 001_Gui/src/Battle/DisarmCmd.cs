using System;
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The owner runs to the target and knocks the weapon out of its hands, then runs back.
    /// </summary>
    public class DisarmCmd : AbilityCmd
    {
        public DisarmCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView) && target != null)
            {
                float offs = GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.DISARM);
                Geom2d.Vector target_pos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(offs));
                GameUtils.UnitUtils.startMoving(this, owner, true, false, target_pos);

                UnitAction act = addAction(GameEnum.eAnims.DISARM, 0, null, typeof(UnitAction));
                act.addEventListener(GameEvent.ACTION_ACT, onDisarm);

                GameUtils.UnitUtils.startMoving(this, owner, true, true, new Geom2d.Vector());
                return true;
            }

            // without animation the target just loses its weapon
            if (target != null)
                target.takeWeapon(0, fastView);
            return false;
        }

        private bool onDisarm(Event evt)
        {
            applyAllChanges();
            // DISARM_HURT plays as DisarmHurtAction, which takes the weapon away
            UnitAction hurt = UnitAction.createAction(target, null, GameEnum.eAnims.DISARM_HURT);
            if (hurt != null)
            {
                target.addAction(hurt);
                owner.waitUnit(target);
            }
            return true;
        }
    }
}
