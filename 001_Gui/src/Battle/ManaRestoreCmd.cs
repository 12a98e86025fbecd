/*
 * Applies a mana change to the owner. In animated mode it also adds a 0.3 s idle action that
 * completes on MANA_ANIM_EMITTED, but only for fighters whose mana really differs and whose change
 * reports a change.
 */
using Logic;

namespace Battle
{
  public class ManaRestoreCmd : BattleCommand
  {
    public ManaRestoreCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData):
      base(battle, type, owner, target, cmdData)
    {
    }

    public override bool init(bool fastView)
    {
      base.init(fastView);

      var changesCmdData = cmdData as BattleSerializer.ChangesCmdSerialzer;
      if (changesCmdData != null) {
        BattleSerializer.ChangesSerializer change = changesCmdData.change;

        // Read before applyChanges so the comparison uses the mana the owner had before this
        // command.
        bool changed = owner.manaPoints != change.mana;

        owner.applyChanges(change, fastView);

        if (!fastView)
        {
          if (changed && change.isChanged() && owner.isFighter())
          {
            UnitAction act = addAction(owner.CurIdleAnim(), 0.3f);
            act.waitComplete(owner, BattleUnitEvent.MANA_ANIM_EMITTED);
          }
        }

        return !fastView;
      }

      return false;
    }
  }
}
