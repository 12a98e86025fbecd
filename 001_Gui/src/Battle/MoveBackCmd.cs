/*
 * Sends the owner back to the zero point, along with a living, unfrozen target, and the owner
 * waits for the target. init returns true only when the owner's move produced an action; fast
 * view, no owner or a frozen owner return false without moving.
 */
using Logic;
using GameUtils;
using Geom2d;

namespace Battle
{
  public class MoveBackCmd : BattleCommand
  {
    public MoveBackCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
        : base(battle, type, owner, target, cmdData)
    {
    }

    public override bool init(bool fastView)
    {
      base.init(fastView);

      if (fastView)
      {
        return false;
      }

      if (owner!= null && !owner.IsFreezed)
      {
        Vector home = new Vector();
        var prep = UnitUtils.startMoving(this, owner, true, true, home);

        if (target != null && target.IsAlive && !target.IsFreezed)
        {
          UnitUtils.startMoving(null, target, true, true, home);
          owner.waitUnit(target);
        }

				return prep != null;
      }

      return false;
    }
  }
}
