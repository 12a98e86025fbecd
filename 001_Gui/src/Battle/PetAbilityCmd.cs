/*
 * Runs a pet's ability through AbilityCmd with its own cast step. The cast action uses castAnim
 * for castAnimTime with class castAction, and its USE_ABILITY event shows a popup with the ability
 * name over the owner. When base.init has nothing to animate, the changes are applied at once.
 */
using System;

using Logic;
using eAnims = Logic.GameEnum.eAnims;

namespace Battle
{
  public class PetAbilityCmd : AbilityCmd
  {
    /// <summary>
    /// Protected settings fed to animateApplyAllChanges and the cast action. The defaults are the
    /// hurt animation with time 0, good time 0.5, and a 1.0 cast of the idle animation.
    /// </summary>
    protected eAnims badAnim = eAnims.HURT;
    protected double badAnimTime = 0;

    protected eAnims castAnim = eAnims.IDLE;
    protected Type castAction = typeof(UnitAction);
    protected double goodAnimTime = 0.5;
    protected double castAnimTime = 1.0;

    public PetAbilityCmd(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
      : base(battle, ABILITY, owner, target, cmdData) {
    }

    public override bool init(bool fastView) {
      if(base.init(fastView)) {
        return true;
      }

      apply();
      return false;
    }

    protected override UnitAction createCastAction(AbilityProto ability) {
      return addAction(castAnim, castAnimTime, null, castAction);
    }

    protected override void addCastListeners(UnitAction act) {
      act.addEventListener(BattleUnitEvent.USE_ABILITY, showPetAbility);
    }

    protected bool showPetAbility(Event evt) {
      createPopupEffect(owner, proto.name);
      return true;
    }

    public override void apply() {
      if(applied) {
        return;
      }

      base.apply();
      applyAllChanges();
    }

    protected void cast(UnitAction waiter) {
      animateApplyAllChanges(waiter, badAnim, badAnimTime, goodAnimTime);
    }

    protected bool onCast(Event evt) {
      UnitAction act = (UnitAction)(evt.owner);
      this.cast(act);
      return true;
    }
  }
}
