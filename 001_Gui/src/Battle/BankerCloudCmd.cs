using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The banker attacks with a cloud; the units of the changes react when the attack ends.
    /// </summary>
    public class BankerCloudCmd : AbilityCmd
    {
        public BankerCloudCmd(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView))
                return false;

            UnitAction act = addAction(GameEnum.eAnims.BANKER_CLOUD, 0, null, typeof(UnitAction));
            act.useShift = false;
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
