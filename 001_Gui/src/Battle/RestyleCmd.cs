/*
 * Ability command that walks the owner to a hit point near the target and plays the restyle
 * animation. If the owner holds a ranged weapon, it then queues a return move. If base
 * initialisation fails, it applies the target's recorded changes directly.
 */
using System;
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class RestyleCmd : AbilityCmd
    {
        public RestyleCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                // Spacing comes from the RESTYLE animation's shift and is made positive before
                // use.
                float offs = GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.RESTYLE);
                Geom2d.Vector target_pos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(offs));
                GameUtils.UnitUtils.startMoving(this, owner, true, false, target_pos);
                
                addAction(GameEnum.eAnims.RESTYLE, 0, null, typeof(RestyleAction));
                
                BattleWeapon wpn = owner.CurWeapon;
                // A missing weapon, or a proto that is not a WeaponProto, yields null. Only a
                // ranged weapon triggers the return move.
                WeaponProto p = wpn != null ? GameData.getItemProto(wpn.wpnData.protoId) as WeaponProto : null;
                if (p != null && p.isRanged())
                {
                    GameUtils.UnitUtils.startMoving(this, owner, true, true);
                }
                return true;
            }
            else
            {
                // Both target and cmdData are checked before the change lookup.
                if (target != null && cmdData != null)
                {
                    ChangesSerializer ch = cmdData.findChanges(target.Id);
                    if(ch != null)
                    {
                        target.applyChanges(ch, fastView);
                    }
                }
                return false;
            }
        }
    }
}
