/*
 * Plays the fire power ability. A short idle action on the owner starts it. When that action
 * starts, the target, if any, shows the calibrated fire effect, and the changes are applied while
 * their units play the hurt animation.
 */
using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// Fire power: after the cast the target burns and the units of the changes react.
    /// </summary>
    public class FirePower : AbilityCmd
    {
        public FirePower(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView))
                return false;

            UnitAction act = addAction(owner.CurIdleAnim(), 0.1);
            act.addEventListener(GameEvent.ACTION_START, onFire);
            return true;
        }

        private bool onFire(Event evt)
        {
            if (target != null)
                target.HeroObject.StartEffect("effect_fire", false, null, IDataParams.Create.Add("calibrate", true));
            // This runs even with no target, so the changes are still applied.
            animateApplyAllChanges((UnitAction)evt.owner, GameEnum.eAnims.HURT, 0, 0.5);
            return true;
        }
    }
}
