/*
 * Pet ability that moves the owner to 150 units from the target and plays a poke. The poke's start
 * shows the pet ability, and its shoot event runs the cast in place of the usual cast listeners.
 * No return move is queued.
 */
using Logic;
using Battle;
using GameUtils;

namespace Battle
{
    public class ZombieScream : PetAbilityCmd
    {
        public ZombieScream(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : 
            base(battle, owner, target, cmdData)
        {
			castAnimTime = 0.5f;
        }

        protected override void addAbilityActions(BattleCommand curAction)
		{
			// Fixed spacing of 150 rather than an animation shift.
			Geom2d.Vector target_pos = UnitUtils.battleHitPoint(owner, target, 150);
			UnitUtils.startMoving(this, owner, true, false, target_pos);
			
			UnitAction act = addAction(GameEnum.eAnims.POKE);
			act.useShift = false;
			act.addEventListener(GameEvent.ACTION_SHOOT, doAction);
            act.addEventListener(GameEvent.ACTION_START, showPetAbility);
		}
		
        protected override void addCastListeners(UnitAction act)
        {
            // don't show buff animation  at the same time as attack
        }
		
        private bool doAction(Event evt)
        {
            UnitAction act = ((UnitAction)evt.owner);

            // The cast runs on the poke action itself, at its shoot event.
            cast(act);
			
			return true;
        }
    }
}
