/*
 * Declares the owner the winner: stops its current action, sets isWinner and raises HAS_WINNER
 * with the owner's team id on the battle. It queues nothing, so init returns false.
 */
using Logic;
using GameUtils;
namespace Battle
{
  public class WinCmd : BattleCommand
  {
    public WinCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
      : base(battle, type, owner, target, cmdData)
    {
    }

    public override bool init(bool fastView)
    {
      base.init(fastView);

      if (owner != null)
      {
        owner.stopCurAction(false, false);
        owner.isWinner = true;
 
        battle.dispatchEvent(new BattleUnitEvent(BattleUnitEvent.HAS_WINNER, this, owner.teamId));
      }
      return false;
    }
  }
}
