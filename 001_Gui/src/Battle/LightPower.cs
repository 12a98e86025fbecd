using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// Light power: after the cast a lightning strikes the target, which takes its changes.
    /// </summary>
    public class LightPower : AbilityCmd
    {
        public LightPower(BattleController battle, BattleUnit owner, BattleUnit target, CommandSerializer cmdData)
            : base(battle, 100, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            if (!base.init(fastView) || target == null)
                return false;

            ChangesSerializer ch = cmdData.findChanges(target.Id);
            addAction(owner.CurIdleAnim(), 0.1f, IDataParams.Create.Add("change", ch), typeof(LightingAction));
            return true;
        }
    }
}
