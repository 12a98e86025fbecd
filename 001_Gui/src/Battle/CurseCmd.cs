using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// After the cast the curse falls on the target; the curse buff itself comes with the buff
    /// commands.
    /// </summary>
    public class CurseCmd : AbilityCmd
    {
        public CurseCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                addAction(owner.CurIdleAnim(), 0.1f, null, typeof(ApplyCommandAction));
                return true;
            }
            return false;
        }

        public override void apply()
        {
            if (applied)
                return;

            base.apply();
            if (target != null)
                target.HeroObject.StartEffect("effect_curse", false, null, IDataParams.Create.Add("calibrate", true));
            applyAllChanges();
        }
    }
}
