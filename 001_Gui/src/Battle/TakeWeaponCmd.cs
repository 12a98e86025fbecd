/*
 * Switches the owner to a weapon it already carries and applies the accompanying changes. The
 * weapon must be in the owner's list and have an item proto with a resource id. Fast view swaps
 * and applies at once; otherwise a SHOW step and a changes step are queued and init returns true.
 */
using Logic;
using eAnims = Logic.GameEnum.eAnims;

namespace Battle
{
  internal class TakeWeaponCmd : BattleCommand
  {
    public TakeWeaponCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
      : base(battle, type, owner, target, cmdData)
  {
  }

    public override bool init(bool fastView)
    {
      base.init(fastView);

      if (owner == null)
      {
        return false;
      }

      var success = false;
      var myCmdData = cmdData as BattleSerializer.TakeWeaponSerializer;
      var dataParams = IDataParams.Create.Add("protoId", myCmdData.wpn);

			var weapon = owner.getWeapon(myCmdData.wpn) as BattleWeapon;
			var itemProto = GameData.getItemProto(myCmdData.wpn);
			var ch = cmdData.findChanges(owner.Id);
			if (weapon != null && itemProto != null && !string.IsNullOrEmpty(itemProto.resId))
      {
        if (fastView)
        {
          owner.takeWeapon(myCmdData.wpn, fastView);
					owner.applyChanges(ch, fastView);
        }
        else
        {
          addAction(eAnims.SHOW, 0, dataParams);
					_addChangesAction(ch);

					success = true;
        }
      }

      return success;
    }

    /// <summary>
    /// Queues an ApplyChangesAction carrying the owner's changes. It normally uses the idle
    /// animation with a 0.5 delay, but uses the hurt animation with no delay when the changes hurt
    /// the owner at its current hit points. Returns false for null changes.
    /// </summary>
    private bool _addChangesAction(BattleSerializer.ChangesSerializer ch)
    {
      if (ch == null)
      {
        return false;
      }

      var anim = owner.CurIdleAnim();               // animation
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
