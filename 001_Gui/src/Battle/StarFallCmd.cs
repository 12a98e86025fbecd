/*
 * Ability command that animates a star-fall hurt on one unit. It picks the first fighter among the
 * recorded changes, syncs that unit's start with the owner's last action, and queues a
 * StarFallAction carrying the change and this command. In fast view, apply pushes the changes for
 * every unit except the owner, and init returns false.
 */
using Logic;
using Battle;
using BattleSerializer;

namespace Battle
{
    public class StarFallCmd : AbilityCmd
    {
        /// <summary>
        /// Protected, so derived commands can assign a different hurt animation.
        /// </summary>
        protected GameEnum.eAnims hurtAnim;
        public StarFallCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData)
        {
            hurtAnim = GameEnum.eAnims.STARFALL_HURT;
        }

        public override bool init(bool fastView)
        {
            // Moves the target's team to the top in the arena before anything is queued.
            battle.battleArena.moveTeamToTop(target.teamId);
            
            ChangesSerializer ch = null;
            BattleUnit unit = target;
            // The loop stops at the first fighter. If none is found, ch and unit keep the last
            // change and its unit. With no changes at all, unit stays the target and ch stays
            // null.
            foreach(var change in cmdData.changes)
            {
                ch = change;
                unit = battle.getUnit(change.id);
                if (unit != null && unit.isFighter()) break;
            }
            
            cmdData.findChanges(target.Id);

            if (base.init(fastView) && unit != null)
            {
                //add idle for start action
                UnitAction last = actions.Count > 0 ? actions[actions.Count - 1] : null;
                if(last != null)
                {
                    // Both sides get a 0.01 idle step. The unit's idle waits for the owner's last
                    // queued action, and the owner then waits for the unit.
                    addAction(GameEnum.eAnims.IDLE, 0.01f);
                    UnitAction idleAction = UnitAction.createAction(unit, null, GameEnum.eAnims.IDLE, 0.01f);
                    idleAction.waitComplete(last);
                    unit.addAction(idleAction);
                    this.owner.waitUnit(unit);
                }
                UnitAction action = UnitAction.createAction(unit, null, hurtAnim, 0, IDataParams.Create.Add("change", ch).Add("cmd", this), typeof(StarFallAction));
                unit.addAction(action);
            }
            apply();
			
			// Returns false in fast view, where nothing is animated.
			return !fastView;
        }

        public override void apply()
        {
            if (!applied && fastView)
            {
                foreach (var change in cmdData.changes)
                {
                    BattleUnit targ = battle.getUnit(change.id);
                    if(targ == null) continue;
                    if(targ != owner)
                    {
                        targ.applyChanges(change, fastView);
                    }
                }
            }
            base.apply();
        }
    }
}
