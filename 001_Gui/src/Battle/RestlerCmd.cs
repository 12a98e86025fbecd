/*
 * Hit command that swaps the default approach and strike for a football animation. The owner moves
 * to a hit point spaced by the FOOTBALL shift and plays a FootballAction carrying the command
 * data. It is then forced back.
 */
using System;
using Logic;
using Battle;
using BattleSerializer;


namespace Battle
{
    public class RestlerCmd : HitCmd
    {
        public RestlerCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) 
        {
			forceMoveBack = true;
        }

        protected override void createMoving(HitSerializer hit, WeaponProto proto)
        {
			// The shift may be negative, so its magnitude is used. For example, -40 gives an
			// offset of 40.
			int offset = (int)Math.Abs(GameUtils.UnitUtils.getShiftOffset(owner, Logic.GameEnum.eAnims.FOOTBALL));
			Geom2d.Vector target_pos = GameUtils.UnitUtils.battleHitPoint(owner, target, offset);
            GameUtils.UnitUtils.startMoving(this, owner, true, false, target_pos);
        }

        protected override UnitAction createHitAction(HitSerializer hit, GameEnum.eAnims hitAnim)
        {
			// Passes the whole command data plus the noMove flag to the action.
			return addAction(GameEnum.eAnims.FOOTBALL, 0, 
				IDataParams.Create.Add("data", cmdData).Add("noMove", true), 
				typeof(FootballAction));
        }
		
		public override UnitAction createReaction(bool needAction)
		{
			return base.createReaction(needAction);
		}
    }
}
