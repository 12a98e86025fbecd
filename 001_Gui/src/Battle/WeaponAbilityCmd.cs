/*
 * A weapon ability carried inside a HitCmd. init only loads the ability proto and, in fast view,
 * applies all changes; it never queues actions and returns false. The hooks HitCmd calls,
 * addWeaponActions, getHurtAction and createHurtEffect, do nothing here or return the animation
 * unchanged. newHurtEffect starts an effect whose callback raises CREATE_POPUP on that same
 * effect.
 */
using Logic;
using eAnims = Logic.GameEnum.eAnims;

namespace Battle
{
  public class WeaponAbilityCmd : AbilityCmd
  {
    protected IEventDispatcher hurtEffect;

    public WeaponAbilityCmd(BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) :
      base(battle, ABILITY, owner, target, cmdData)
    {
    }

    public virtual void createHurtEffect(UnitAction hurt)
    {
    }

    public eAnims getHurtAction(eAnims anim)
    {
      return anim;
    }

    public virtual void addWeaponActions(HitCmd curCmd)
    {
    }

    public override bool init(bool fastView)
    {
      this.fastView = fastView;

      var ability = cmdData as BattleSerializer.AbilitySerializer;

      if (owner != null && ability != null)
      {
        if (ability.abilityId != 0)
        {
          this.proto = GameData.abilityProto(ability.abilityId);
        }
      }

      if (fastView)
      {
        applyAllChanges();
      }

      return false;
    }

    /// <summary>
    /// The unit defaults to the target. With an empty name or no unit, it returns the previously
    /// stored effect, which may be null.
    /// </summary>
    protected IEventDispatcher newHurtEffect(string effectName, bool toBack, bool useMax, bool useWidth, BattleUnit unit = null)
    {
      if (unit == null)
      {
        unit = target;
      }

      if (!string.IsNullOrEmpty(effectName) && unit != null)
      {
        hurtEffect = unit.HeroObject.StartEffect(effectName, toBack, onEffectAction, IDataParams.Create.Add("calibrate", true).Add("cm", useMax).Add("cw", useWidth));
      }
      return hurtEffect;
    }

    protected virtual void onEffectAction()
    {
      if (hurtEffect != null)
      {
        hurtEffect.dispatchEvent(new Event(BattleUnitEvent.CREATE_POPUP));
      }
    }

    public void showWeaponAbility() {
      createPopupEffect(target, proto.name);
    }

  }
}
