/*
 * Attack that reacts to its own animation labels and then plays a hurt reaction on every affected
 * unit. onStart brings the owner's team to the top of the arena and listens for "shake" and
 * "fright" labels, which shake the arena or frighten a hero target. After the base step, each unit
 * named in the command's changes plays its hurt animation in place and the owner waits for all of
 * them. The listener is removed in both onEnd and clear, whichever ends the action.
 */
using Logic;



namespace Battle
{
    public class HardRockAction : ApplyCommandAction
    {
		private const string LBL_SHAKE			= "shake";
		private const string LBL_FRIGHT			= "fright";

        public HardRockAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams )
            : base(command, owner, animType, timeSeconds, actionParams)
        {
           
        }

        public override bool onStart()
        {
            // The listener is attached only when the owner has a clip; onEnd and clear use the
            // same check, so they remove only what was added.
            if (owner != null && owner.clip != null)
            {
                owner.HeroObject.addEventListener(GameEvent.HERO_ON_LABEL,_onAnimEvent);
            }
            command.battle.battleArena.moveTeamToTop(owner.teamId);
            return base.onStart();
        }

        bool _onAnimEvent( Event evt )
        {
            var p = evt as Animations.HeroOnLabelEvent;
            if (p != null)
            {
                switch (p.EventName)
                {
					case LBL_SHAKE:
                        _onShake();
                        break;
					case LBL_FRIGHT:
                        _onFright();
                        break;
                }
            }
            // Labels other than shake and fright are ignored.
            return false;
        }

        public override bool onEnd()
        {
            if (owner != null && owner.clip != null)
            {
                owner.HeroObject.removeEventListener(GameEvent.HERO_ON_LABEL, _onAnimEvent);
            }
            return base.onEnd();
        }

        public override void clear()
        {
            if (owner != null && owner.clip != null)
            {
                owner.HeroObject.removeEventListener(GameEvent.HERO_ON_LABEL, _onAnimEvent);
            }
            base.clear();
        }

        void _onShake()
        {
            command.battle.battleArena.shake(null);
        }

        void _onFright()
        {
            BattleUnit target = command.target;
            // Stunned or non-hero targets are not frightened.
            if (target.isHero() && !target.stunned)
            {
                var fr = createAction(command.target, null, GameEnum.eAnims.FRIGHT, 20);
                command.target.addAction(fr);
            }
        }

        protected override void _doAction()
        {
            base._doAction();

            if (command != null && command.cmdData != null)
            {
                // Unlike AOEAction, this loop does not apply the recorded changes; it only stops
                // each unit's current action and queues its hurt animation.
                foreach (var cds in command.cmdData.changes)
                {
                    if (cds != null)
                    {
                        BattleUnit unit = command.battle.getUnit(cds.id);
                        if (unit != null)
                        {
                            unit.stopCurAction();
                            UnitAction act = createAction(unit, null, unit.CurHurtAnim(), 0, IDataParams.Create.Add("noMove", true));
                            unit.addAction(act);

                            // The owner does not wait on itself when it is among the changed
                            // units.
                            if (owner != unit)
                            {
                                owner.waitUnit(unit);
                            }

                        }
                    }
                }
            }
        }

    }
}
