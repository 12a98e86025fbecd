/*
 * Applies the items listed in ItemEffectsSerializer data to the owner during init. It queues no
 * actions, so init always returns false, and a missing owner or a different data type does
 * nothing.
 */
namespace Battle
{
  public class ItemEffectsCmd : BattleCommand
  {
    public ItemEffectsCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
        : base(battle, type, owner, target, cmdData)
    {
    }

    public override bool init(bool fastView)
    {
      base.init(fastView);

      if (owner != null)
      {
        var myCmdData = cmdData as BattleSerializer.ItemEffectsSerializer;
        if (myCmdData != null)
        {
          owner.applyItemEffects(this, myCmdData.itemIds);
        }
      }

      return false;
    }
  }
}
