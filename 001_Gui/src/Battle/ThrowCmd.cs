/*
 * Shows the owner throwing, applying the throw's damage to the target and the owner's own changes.
 * Fast view applies both immediately; otherwise a THROW step and an ApplyChangesAction are queued
 * and init returns true.
 */
using Logic;
using eAnims = Logic.GameEnum.eAnims;

namespace Battle
{
  public class ThrowCmd : BattleCommand
  {
    public ThrowCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
        : base(battle, type, owner, target, cmdData)
    {
    }

    public override bool init(bool fastView)
    {
      base.init(fastView);

      var ch = cmdData.findChanges(owner.Id);

			if (fastView) {
        apply();
        owner.applyChanges(ch, fastView);
      }
      else
      {
        addAction(eAnims.THROW);
        addChangesAction(ch);
      }

      return !fastView;
    }

    /// <summary>
    /// Only non-zero damage reaches the target, with zero block damage and waiting enabled.
    /// </summary>
    public override void apply()
    {
      var myCmdData = cmdData as BattleSerializer.ThrowSerializer;
      if (myCmdData != null)
      {
        if (myCmdData.damage != 0)
        {
          // ingnore protection shield (=0)
          target.ChangeHP(-myCmdData.damage, myCmdData.crit, 0, myCmdData.armored, fastView, true);
        }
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
