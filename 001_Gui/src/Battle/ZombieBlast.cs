/*
 * Pet ability that moves the owner to the target using the can animation's shift, plays that
 * animation, and moves back. On its shoot event, every changed unit other than the owner plays its
 * hurt animation with a calibrated fire effect. The owner's action waits for all of those
 * reactions, and then the command is applied.
 */
using System;

using Logic;
using Battle;
using GameUtils;

namespace Battle
{
    public class ZombieBlast : PetAbilityCmd
    {
        public ZombieBlast(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : 
            base(battle, owner, target, cmdData)
        {
        }

        protected override void addAbilityActions(BattleCommand curAction)
		{
			// The animation is looked up by name, and its shift also sets the approach spacing.
			GameEnum.eAnims anim = GameEnum.eAnim_findAnim("can");
			float offs = UnitUtils.getShiftOffset(owner, anim);
			Geom2d.Vector target_pos = UnitUtils.battleHitPoint(owner, target, (int)Math.Abs(offs));
			UnitUtils.startMoving(this, owner, true, true, target_pos);
			
			UnitAction action = addAction(anim);
			action.useShift = false;
			action.addEventListener(GameEvent.ACTION_SHOOT, doAction);
			
			UnitUtils.startMoving(this, owner, true, true);
		}
		
        private bool doAction(Event evt)
        {
            UnitAction act = evt.owner as UnitAction;
            if (cmdData != null && cmdData.changes != null)
            {
                UnitAction action;
                foreach(var change in cmdData.changes)
                {
                    var unit = battle.getUnit(change.id);
                    // Unchanged entries, unknown ids and the owner itself are skipped. For
                    // example, three changes with one for the owner give at most two hurt actions.
                    if(!change.isChanged() || unit == null || unit == owner) continue;
					
					action = Battle.UnitAction.createAction(unit, null, unit.CurHurtAnim(), badAnimTime, 
						IDataParams.Create.Add("effect", "effect_fire").
						Add("calibrate", true).
						Add("cm", true),
						typeof(BuffEffectAction));
                    if (action != null)
                    {
                        unit.addAction(action);
                        // The blast action cannot finish until every hurt reaction has finished.
                        act.waitComplete(action);
                    }
                }
            }
            apply();

            return true;
        }
    }
}
