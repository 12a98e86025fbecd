/*
 * Ability command that chains the vampire sequence in order: start, run to the target, attack
 * through VampAction, run back, end. Both runs use the VAMP_RUN animation. apply pushes each
 * recorded change to its unit, and is called directly when base initialisation fails.
 */
using Logic;
using Geom2d;
using Battle;
using System;
using BattleSerializer;

namespace Battle
{
    public class VampirismCmd : AbilityCmd
    {
        public VampirismCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
			if(base.init(fastView))
            {
				addAction(GameEnum.eAnims.VAMP_START);
                // Spacing at the target is the magnitude of the VAMP_ATTACK shift.
                float offs = GameUtils.UnitUtils.getShiftOffset(owner, GameEnum.eAnims.VAMP_ATTACK);
                Vector target_pos = GameUtils.UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(offs));
                GameUtils.UnitUtils.startMoving(this, owner, true, false, target_pos, 1.0f, GameEnum.eAnims.VAMP_RUN);
				addAction(GameEnum.eAnims.VAMP_ATTACK, 0, null, typeof(VampAction));
                // The return run heads for a default-constructed Vector at speed 1.0.
                GameUtils.UnitUtils.startMoving(this, owner, true, true, new Vector(), 1.0f, GameEnum.eAnims.VAMP_RUN);
				addAction(GameEnum.eAnims.VAMP_END);
                return true;
            }
            else
            {
                apply();
                return false;
            }
        }
		
        public override void apply()
        {
            // Skipped once applied, or when there is no command data or change list. Ids with no
            // matching unit are passed over.
            if (!applied && cmdData != null && cmdData.changes != null)
            {
                foreach (var change in cmdData.changes)
                {
                    BattleUnit targ = battle.getUnit(change.id);
                    if(targ == null) continue;
                    targ.applyChanges(change, fastView);
                }
            }
            base.apply();
        }
    }
}
