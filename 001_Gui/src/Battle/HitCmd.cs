/*
 * Turns a serialized hit into animated attack and reaction actions, and applies its damage. init
 * first builds WeaponAbilityCmd objects for the weapon abilities that landed. It then either
 * applies damage at once in fast view, or plans the approach movement, the attack animation and an
 * optional move back. The target's reaction is built separately: by createReaction, or by
 * createMassReaction for each opponent of an area hit. Both consult the matching success hit for
 * hurt effects. apply changes hit points for one target or for every mass target, and returns
 * early once applied is set.
 */
using System;
using System.Collections.Generic;

using Logic;
using GameUtils;
using Geom2d;
using eAnims = Logic.GameEnum.eAnims;

namespace Battle
{
  public class HitCmd : AbilityCmd
  {
    /// <summary>
    /// Added to the weapon size to get the gap between attacker and victim; PROTECT_DX reuses the
    /// same 30 as extra spacing for covering moves.
    /// </summary>
    public const int HIT_DX = 30;
    public const int PROTECT_DX = HIT_DX;

    protected eAnims hitAnim;

    /// <summary>
    /// forceMove makes createMoving move even when the hit data needs no move; forceMoveBack makes
    /// init send a living, unfrozen owner back to the zero point after the attack.
    /// </summary>
    protected bool forceMove = false;
    protected bool forceMoveBack = false;

    protected List<WeaponAbilityCmd> successHits;


    public HitCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
      : base(battle, type, owner, target, cmdData)
    {
    }

    public override bool init(bool fastView)
    {
      // Stored before initSuccessHits, which passes it to every nested command's init.
      this.fastView = fastView;

      var hit = cmdData as BattleSerializer.HitSerializer;
      if (hit != null) {
        if (hit.hits != null)
        {
          initSuccessHits(hit.hits);
        }
      }

      base.init(fastView);
      if (fastView)
      {
        // In fast view damage is applied immediately and nothing is queued, so init reports false.
        apply();
        return false;
      }

      if (owner != null)
      {
        // weapon
        hitAnim = eAnims.FIST;
        // The default fist animation is replaced only by a non-zero weapon id whose proto is a
        // WeaponProto, and only that case plans movement.
        if (hit != null) {
					if (hit.wpn != 0) {
						WeaponProto proto = GameData.getItemProto(hit.wpn) as WeaponProto;
						if (proto != null)
						{
							hitAnim = proto.getWeaponAnim();
							createMoving(hit, proto);
						}
					}
        }

        // attack animation
        if (target != null)
        {
          createHitAction(hit, hitAnim);
        }

        if (forceMoveBack)
        {
          if (owner.IsAlive && !owner.IsFreezed)
          {
            UnitUtils.startMoving(this, owner, true, true, new Vector());
          }
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Rebuilds the list from scratch. Null entries, non-ABILITY entries and entries whose created
    /// command is not a WeaponAbilityCmd are dropped.
    /// </summary>
    private void initSuccessHits(List<BattleSerializer.CommandSerializer> hits)
    {
      successHits = new List<WeaponAbilityCmd>();

      foreach (var hit in hits)
      {
        if (hit != null)
        {
          if (hit.cmd == BattleCommand.ABILITY)
          {
            var target = battle.getUnit(hit.target);
            var ability = hit as BattleSerializer.AbilitySerializer;
            var cmd = BattleCommand.createAbilityCmd(battle, ability, owner, target) as WeaponAbilityCmd;
            if (cmd != null)
            {
              cmd.cmdData = hit;
              cmd.init(fastView);
              successHits.Add(cmd);
            }
          }
        }
      }
    }

    /// <summary>
    /// Units move only for melee hits or hits the target is protected from, and only when the data
    /// needs a move or forceMove is set. Example: weapon size 20 gives hitDistance 50.
    /// </summary>
    protected virtual void createMoving(BattleSerializer.HitSerializer hit, WeaponProto proto)
    {
      var hitDistance = proto.size + HIT_DX;

      if (!proto.isRanged() || hit.isProtected())
      {
        if (hit.needMove() || forceMove)
        {
          // On a counter-attack the target closes in. It moves first to the hit point at
          // hitDistance + 30 from enemy, and the owner's action waits for that move. It then moves
          // on to hitDistance; with size 20 that is 80, then 50.
          if (hit.isCounterAttacked())
          {
            var enemy = owner;
            double type = 0;

            UnitAction act;
            if (hit.isProtected())
            {
              type = 1;
              enemy = battle.getUnit(hit.coveredId);
              hitDistance += (int)UnitUtils.battleMinDist(owner, enemy);

              Vector point = UnitUtils.battleProtectPoint(owner, enemy, 0);
              act = UnitUtils.startMoving(this, owner, true, false, point, 1f, eAnims.RUN, type);
            }
            else
            {
              act = addAction(owner.CurIdleAnim(), 0.01f);
            }

            Vector vect = UnitUtils.battleHitPoint(target, enemy, hitDistance + PROTECT_DX);
            var prep = UnitUtils.startMoving(null, target, true, false, vect);
            act.waitComplete(prep);

            vect = UnitUtils.battleHitPoint(target, enemy, hitDistance);
            UnitUtils.startMoving(null, target, false, false, vect);
          }
          else
          {
            var enemy = target;
            double type = 0;
            UnitAction protectAct = null;

            // A protected target runs to its protect point 30 from the covered unit. hitDistance
            // grows by their minimum distance plus 30, so a melee owner stops that much further
            // away.
            if (hit.isProtected()) {
              type = 1;
              enemy = battle.getUnit(hit.coveredId);
              hitDistance += (int)UnitUtils.battleMinDist(target, enemy) + PROTECT_DX;

              Vector point = UnitUtils.battleProtectPoint(target, enemy, PROTECT_DX);
              protectAct = UnitUtils.startMoving(null, target, false, false, point, 1f, eAnims.RUN, type);
            }

            // Ranged protected hits move only the target. A melee owner walks to the hit point and
            // waits for any covering move to finish first.
            if (!proto.isRanged())
            {
              var vect = UnitUtils.battleHitPoint(owner, enemy, hitDistance);
              var act = UnitUtils.startMoving(this, owner, true, false, vect);
              if (protectAct != null)
              {
                act.waitComplete(protectAct);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Linear search for the first success hit aimed at this exact unit; null when none matches or
    /// the list was never built.
    /// </summary>
    public WeaponAbilityCmd findSuccessHit(BattleUnit target)
    {
      if (successHits != null)
      {
        foreach (var hit in successHits)
        {
          if (hit != null)
          {
            if (hit.target == target)
              return hit;
          }
        }
      }

      return null;
    }

		protected virtual UnitAction createHitAction(BattleSerializer.HitSerializer hit, eAnims hitAnim)
    {
      // Animations with no registered action class, and the throw animation, fall back to
      // HitAction.
      Type actionType = UnitAction.getActionClass(hitAnim);
      if (actionType == null || hitAnim == eAnims.THROW)
      {
        actionType = typeof(HitAction);
      }

      var attackAct = addAction(hitAnim, 0, IDataParams.Create.Add("data", cmdData), actionType);
      // The success hit on the primary target gets this command only after the attack action has
      // been added, so its weapon actions come after the attack.
      var hurtEffect = findSuccessHit(target);
      if (hurtEffect != null)
      {
        hurtEffect.addWeaponActions(this);
      }

      return attackAct;
    }

    //
    // Effects
    //
    public void tryCreateBlastEffect(eAnims anim, BattleUnit target) {
			// Starts the effect named "effect_" plus the animation name on the target's hero
			// object. It does nothing when the target or its clip is missing or the animation has
			// no name.
			if (target != null && target.clip != null) {
				var name = GameEnum.eAnims_Name(anim);
				if (!String.IsNullOrEmpty(name)) {
					var effectName = "effect_" + name;
					
					target.HeroObject.StartEffect(effectName, false, null, IDataParams.Create.Add("calibrate", true));
				}
			}
		}

    /// <summary>
    /// Builds one opponent's reaction to an area hit without queuing it on this command. A hit
    /// gives the hurt animation with the damage; a dodge or miss gives the dodge animation plus a
    /// DODGE or MISS event. Returns null for a null opponent or any other outcome.
    /// </summary>
    public UnitAction createMassReaction(BattleUnit opponent, BattleSerializer.MassDamage hit)
    {
      if (opponent == null)
      {
        return null;
      }

      eAnims anim = eAnims.UNKNOWN;
      IDataParams data = IDataParams.Create;
      var hurtEffect = findSuccessHit(opponent);

      if (hit.isHit())
      {
        anim = opponent.CurHurtAnim();
        if (hurtEffect != null)
        {
          anim = hurtEffect.getHurtAction(anim);
        }

        data.Add("damage", hit.damage);
      }
      else if (hit.isDodge())
      {
        if (opponent != null) opponent.dispatchEvent(new BattleUnitEvent(BattleUnitEvent.DODGE, this));
        anim = eAnims.DODGE;
      }
      else if (hit.isMiss())
      {
        if (opponent != null) opponent.dispatchEvent(new BattleUnitEvent(BattleUnitEvent.MISS, this));
        anim = eAnims.DODGE;
      }

      if (anim == eAnims.UNKNOWN)
      {
        return null;
      }

      UnitAction act = UnitAction.createAction(opponent, null, anim, 0, data, null);

      if (hit.isHit() && hurtEffect != null)
      {
        hurtEffect.createHurtEffect(act);
      }

      return act;
    }

		// cmdData expected as HitSerializer
    public virtual UnitAction createReaction(bool needAction)
    {
      // A hit chooses the shield, disarm or hurt animation in that priority. With needAction false
      // a disarm falls through to a hurt animation. Shocker weapons also switch the action class
      // to HurtShockAction.
      eAnims anim = eAnims.UNKNOWN;
      var hit = cmdData as BattleSerializer.HitSerializer;
			var proto = GameData.getItemProto(hit.wpn) as WeaponProto;
			IDataParams data = IDataParams.Create;
      var hurtEffect = findSuccessHit(target);
      Type hurtActionClass = null;

			if (hit.isHit())
      {
        if (proto != null) {
					if (proto.shocker)
					{
						hurtActionClass = typeof(HurtShockAction);
					}
				}

        if (target.HasNet)
        {
          data.Add("noMove", true);
        }

        if (hurtEffect != null)
        {
          anim = hurtEffect.getHurtAction(anim);
        }

        data.Add("damage", hit.damage);

        if (hit.isBlocked())
        {
          if (target != null) target.dispatchEvent(new BattleUnitEvent(BattleUnitEvent.BLOCK, this));
          anim = target.isHero() ? eAnims.BLOCK_SHIELD : eAnims.IDLE_SHIELD;
        }
        else if (hit.isDisarmed() && needAction)
        {
          anim = eAnims.DISARM_HURT;
        }
        else
        {
          eAnims hurtAnim = eAnims.HURT;
          // Electric hurt is used when the weapon is a shocker and the clip has that animation.
          // Otherwise HURT2 is used when it exists and Utils.rand(4) returns 0, else plain HURT;
          // CurHurtAnim makes the final choice.
          if (proto != null && proto.shocker && target.clip.IsAnimExist(eAnims.HURT_ELECTRO))
          {
            hurtAnim = eAnims.HURT_ELECTRO;
          }
          else
          {
            if (target.clip.IsAnimExist(eAnims.HURT2) && Utils.rand(4) == 0)
            {
              hurtAnim = eAnims.HURT2;
            }
          }

          anim = target.CurHurtAnim(hurtAnim);
        }

        if (hit.isProtected())
        {
          if (!hit.isCounterAttacked())
          {
            data.Add("covered", battle.getUnit(hit.coveredId));
          }
        }
      }
      else if (hit.isDodge())
      {
        if (target != null) target.dispatchEvent(new BattleUnitEvent(BattleUnitEvent.DODGE, this));
        anim = eAnims.DODGE;
      }
      else if (hit.isMiss())
      {
        if (target != null) target.dispatchEvent(new BattleUnitEvent(BattleUnitEvent.MISS, this));
        anim = eAnims.DODGE;
      }

      if (anim == eAnims.UNKNOWN)
      {
        return null;
      }

      UnitAction act = UnitAction.createAction(target, null, anim, 0, data, hurtActionClass);

      if (hit.isHit() && hurtEffect != null)
      {
        hurtEffect.createHurtEffect(act);
      }

      return act;
    }

    public override void apply()
    {
      if (applied)
        return;

      var myCmdData = cmdData as BattleSerializer.HitSerializer;
      // False only for a plain HIT command that needs no move; any other command type, or a hit
      // with movement, passes true to ChangeHP.
      var needWaiting = !(myCmdData.cmd == BattleCommand.HIT && !myCmdData.needMove());

      if (myCmdData.isMass() && (myCmdData.targets != null))
      {
        foreach (var massDamage in myCmdData.targets)
        {
          var crt = battle.getUnit(massDamage.id);
          if (crt != null)
          {
            if (massDamage.isHit())
            {
              crt.ChangeHP(-massDamage.damage, massDamage.isCrit(), 0, massDamage.armorDamage, fastView, needWaiting);
            }
          }
        }
      }
      else if (myCmdData.isHit())
      {
        target.ChangeHP(-myCmdData.damage, myCmdData.isCrit(), myCmdData.blockDamage, myCmdData.armorDamage, fastView, needWaiting);

        // The target's weapon is removed here only in fast view.
        if (myCmdData.isDisarmed() && fastView)
        {
          target.takeWeapon(0, fastView);
        }
      }

      base.apply();
    }
  }
}
