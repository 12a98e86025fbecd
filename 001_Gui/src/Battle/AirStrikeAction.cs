/*
 * Area attack that also frightens the target and shakes the arena. A "fright" label on the owner's
 * animation gives the target, if it is a hero and not stunned, a FRIGHT animation, while the act
 * labels still apply the area damage from the base class.
 */
using Logic;



namespace Battle
{
    public class AirStrikeAction : AOEAction
    {
        const string LBL_FRIGH = "fright";

        public AirStrikeAction( BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams ) 
            : base(command, owner, animType, timeSeconds, actionParams)
        {
        }

        public override bool onStart()
        {
            if (owner != null)
            {
                // Registered before base.onStart, so the fright handler is attached even when base
                // start fails.
                owner.HeroObject.addEventListener(GameEvent.HERO_ON_LABEL, onFright);
            }
            return base.onStart();
        }

        bool onFright(Event evt)
        {
            var p = evt as Animations.HeroOnLabelEvent;
            if (LBL_FRIGH == p.EventName)
            {
                BattleUnit target = command.target;
                if (target.isHero() && !target.stunned)
                {
                    var fr = createAction(command.target, null, GameEnum.eAnims.FRIGHT, 20);
                    command.target.addAction(fr);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the base step without calling it; its only effect is the arena shake.
        /// </summary>
        protected override void _doAction()
        {
            if (command != null && command.battle != null && command.battle.battleArena != null)
            {
                command.battle.battleArena.shake("airstrike");
            }
        }

    }
}
