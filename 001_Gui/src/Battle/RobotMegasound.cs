/*
 * Plays the sound wave as a PLAY animation with shift off, and only when it ends hands the
 * finished action to animateApplyAllChanges, so the units of the changes react with HURT.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The robot blasts a sound wave; the units of the changes react when it ends.
    /// </summary>
    public class RobotMegasound : AbilityCmd
    {
        public RobotMegasound(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView))
                return false;

            UnitAction act = addAction(GameEnum.eAnims.PLAY, 0, null, typeof(UnitAction));
            act.useShift = false;
            // The changes wait for ANIMATION_END rather than an act label, so targets react after
            // the whole clip.
            act.addEventListener(GameEvent.ANIMATION_END, doAction);
            return true;
        }

        private bool doAction(Event evt)
        {
            animateApplyAllChanges((UnitAction)evt.owner, GameEnum.eAnims.HURT, 0, 0.5);
            return true;
        }
    }
}
