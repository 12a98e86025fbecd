/*
 * Shows the owner throwing away its weapon, together with the owner's changes. apply, guarded by
 * applied, sets the owner's weapon to 0. Fast view does both at once and returns false; otherwise
 * a TRASH step and an ApplyChangesAction are queued and init returns true.
 */
using Logic;
using eAnims = Logic.GameEnum.eAnims;

namespace Battle
{
  public class TrashCmd : BattleCommand
  {
    public TrashCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
      : base(battle, type, owner, target, cmdData)
    {
    }

    public override bool init(bool fastView)
    {
      base.init(fastView);

      var ch = cmdData.findChanges(owner.Id);

      if (fastView)
      {
        apply();
        owner.applyChanges(ch, fastView);
        return false;
      }
      else
      {
        addAction(eAnims.TRASH);
        addChangesAction(ch);
      }

      return true;
    }

    public override void apply()
    {
      if (applied)
        return;

			if (owner != null)
			{
				owner.takeWeapon(0, fastView);
			}

			base.apply();
    }

    /// <summary>
    /// Null changes queue nothing; changes that hurt the owner use the hurt animation at once
    /// instead of the delayed idle.
    /// </summary>
    private bool addChangesAction(BattleSerializer.ChangesSerializer ch)
    {
      if (ch == null)
      {
        return false;
      }

      eAnims anim = owner.CurIdleAnim();            // animation
      var time = 0.5f;                              // time from previous action first frame

      if (ch.isHurted(owner.hitPoints)) {
        anim = owner.CurHurtAnim();                 // hurt & die speshial case
        time = 0;
      }

      addAction(anim, time, IDataParams.Create.Add("change", ch), typeof(ApplyChangesAction));

      return true;
    }
  }
}
