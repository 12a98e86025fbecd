/*
 * Opens a battle: starts any effect set through setEffect beforehand, moves owner and target to
 * the zero point and raises ARENA_APPEAR on both. Fast view skips all of it. The callback given to
 * the constructor runs in done and is then cleared, so a repeated done does not call it again.
 */
using System;

using Logic;
using GameUtils;
using Geom2d;

namespace Battle
{
  public class StartCmd : BattleCommand
  {
    private const string FILL_BARS = "fill_bars";

    StartBattleEffect effect;
		private Action mOnFinish;

		public StartCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData, Action onFinish) 
        : base(battle, type, owner, target, cmdData) {
			mOnFinish = onFinish;
    }

    public void setEffect(StartBattleEffect effect)
    {
      this.effect = effect;
    }

    public override bool init(bool fastView)
    {
      base.init(fastView);

      if (fastView)
      {
        return false;
      }

 			if (effect != null) {
				effect.start();
			}
			
      UnitUtils.startMoving(this, owner, false, false, new Vector());
      UnitUtils.startMoving(null, target, false, false, new Vector());

      owner.dispatchEvent(new Event(BattleUnitEvent.ARENA_APPEAR));
      target.dispatchEvent(new Event(BattleUnitEvent.ARENA_APPEAR));

      return true;
    }

    public override void done() {
      base.done();

			if (mOnFinish != null) {
				mOnFinish();
				mOnFinish = null;
			}
		} 
	}
}
