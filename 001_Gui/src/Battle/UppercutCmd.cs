/*
 * Hit command for an uppercut. The owner moves to a hit point spaced by the weapon proto's size
 * and plays the uppercut as a HitAction carrying the command data. The target reacts with the
 * uppercut hurt animation.
 */
using Logic;
using BattleSerializer;
using GameUtils;

namespace Battle
{
    public class UppercutCmd : HitCmd
    {
        public UppercutCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        protected override void createMoving(HitSerializer hit, WeaponProto proto)
        {
            Geom2d.Vector target_pos = UnitUtils.battleHitPoint(owner, target, proto.size);
            UnitUtils.startMoving(this, owner, true, false, target_pos);
        }

        protected override UnitAction createHitAction(HitSerializer hit, GameEnum.eAnims hitAnim)
        {
            return addAction(GameEnum.eAnims.UPPERCUT, 0, IDataParams.Create.Add("data", cmdData), typeof(HitAction));
        }
		
        public override UnitAction createReaction(bool needAction)
        {
			// needAction is ignored, and a reaction is always built for the target.
			return UnitAction.createAction(target, null, GameEnum.eAnims.UPPERCUT_HURT);
        }
    }
}
