/*
 * Weapon ability that adds a pee animation to the hit command it rides on and drives everything
 * from that action's events. The start event shows the ability. The shoot event applies the
 * target's changes and queues a dirt-hurt reaction. The end event sets a temporary flip on the
 * actor's clip.
 */
using Logic;
using Battle;
using BattleSerializer;
using GameUtils;

namespace Battle
{
    public class PitbullPee : WeaponAbilityCmd
    {
        public PitbullPee(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, owner, target, cmdData) { }

        public override void addWeaponActions(HitCmd curCmd)
        {
            UnitAction act = curCmd.addAction(GameEnum.eAnims.PEE);
			
			// If addAction returns null, no listeners are attached and this class applies no
			// changes.
			if(act != null)
			{
				act.addEventListener(GameEvent.ACTION_SHOOT, doAction);
                act.addEventListener(GameEvent.ACTION_START, onPeeStart);
                act.addEventListener(GameEvent.ACTION_END, onPeeEnd);
			}
        }

        private bool onPeeStart(Event evt)
        {
            showWeaponAbility();

            return true;
        }

        private bool onPeeEnd(Event evt)
        {
            var act = (UnitAction)evt.owner;
            act.owner.clip.TempFlip = true;
            return true;
        }

        private bool doAction(Event evt)
        {
            ChangesSerializer ch = cmdData.findChanges(target.Id);
            if (ch != null)
            {
                target.applyChanges(ch, fastView);
            }
			// The dirt-hurt reaction is queued even when the target has no recorded changes.
			UnitAction t_act = UnitAction.createAction(target, null, GameEnum.eAnims.DIRT_HURT);
			target.addAction(t_act);
			
			return true;
        }
    }
}
