/*
 * Area attack that also frightens its target: on the owner's "fright" label, a hero target that is
 * not stunned plays FRIGHT, while the act labels apply damage through the base class.
 */
using Logic;



namespace Battle
{
    public class BossCallAction : AOEAction
    {
        const string LBL_FRIGH = "fright";

        public BossCallAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams)
            : base(command, owner, animType, timeSeconds, actionParams)
        {
        }

        public override bool onStart()
        {
            if (owner != null)
            {
                // Added before base.onStart, so both label handlers listen on the owner's hero
                // object.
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
    }
}
