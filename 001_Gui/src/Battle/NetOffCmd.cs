/*
 * Releases a unit from a net. When base.init reports animated work, a FIST step using
 * HuntsmanRemove is queued; otherwise the owner's net and stun are cleared directly.
 */
using Logic;
using eAnims = Logic.GameEnum.eAnims;

namespace Battle
{
  public class NetOffCmd : BattleCommand
  {
    public NetOffCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
      : base (battle, type, owner, target, cmdData) {
    }

    public override bool init(bool fastView) {
      if(base.init(fastView)) {
        this.addAction(eAnims.FIST, 0, null, typeof(HuntsmanRemove));
        return true;
      } else {
        owner.Net(false);
        owner.Stun(false);
        return false;
      }
    }
  }
}
