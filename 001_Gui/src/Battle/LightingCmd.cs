using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// After the cast a lightning strikes the target, which takes its changes with the lightning
    /// hurt.
    /// </summary>
    public class LightingCmd : AbilityCmd
    {
        public LightingCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView) && target != null)
            {
                ChangesSerializer ch = cmdData.findChanges(target.Id);
                addAction(owner.CurIdleAnim(), 0.1f, IDataParams.Create.Add("change", ch), typeof(LightingAction));
                return true;
            }
            return false;
        }
    }
}
