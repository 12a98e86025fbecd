using Logic;
using BattleSerializer;

namespace Battle
{
    /// <summary>
    /// The owner plays hard rock: the arena shakes, the enemies are frightened and every unit of
    /// the changes is hurt.
    /// </summary>
    public class HardRockCmd : AbilityCmd
    {
        public HardRockCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, CommandSerializer cmdData) :
            base(battle, type, owner, target, cmdData) { }

        public override bool init(bool fastView)
        {
            if (base.init(fastView))
            {
                addAction(GameEnum.eAnims.HARDROCK, 0, null, typeof(HardRockAction));
                return true;
            }
            return false;
        }

        public override void apply()
        {
            if (applied)
                return;

            base.apply();
            applyAllChanges();
        }
    }
}
