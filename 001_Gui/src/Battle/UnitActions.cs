/*
 * Defines the UnitAction subclasses that battle commands queue on units to animate moves, hits,
 * throws, hurts, casts, buffs, summons and other ability effects. Each subclass hooks into the
 * base action lifecycle: onStart when the action begins, _doAction at its act point, Update on
 * each frame, and onEnd or clear when it finishes or is dropped. Most read their inputs from
 * actionParams keys such as "change", "data", "buff", "wpn", "effect" and "noMove", and apply the
 * serialized results through command.apply or unit.applyChanges. Actions link to each other with
 * waitComplete on effects, weapons or other actions, and with owner.waitUnit on the units whose
 * reactions they started.
 */
using System;
using Logic;
using GameUtils;
using Animations;

namespace Battle {
	// lets the owner to resurrect its target
	public class ResurrectAction : UnitAction {
		/// <summary>
		/// The effect started on the target; _doAction registers it through waitComplete with
		/// ABILITY_EFFECT_COMPLETE.
		/// </summary>
		private IEventDispatcher effect;
		/// <summary>
		/// Default effect name, replaced by a string "name" entry in actionParams; non-string
		/// values are ignored.
		/// </summary>
		protected string effectName = "effect_robotics";
		public ResurrectAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		protected override void _doAction() {
			base._doAction();
			object obj0 = null;
			if(this.actionParams != null && actionParams.TryGet("name", out obj0) && obj0 is string) {
				effectName = (string)obj0;
			}
			effect = createEffect(effectName);
			if(effect != null) {
				waitComplete(effect, GameEvent.ABILITY_EFFECT_COMPLETE);
			}
		}
		protected IEventDispatcher createEffect(string name) {
			BattleUnit curTarget = this.command.target;
			// The effect plays on the target's hero object, calibrated and scaled by 1.6, with
			// onAct passed as its callback.
			IEventDispatcher effect = curTarget.HeroObject.StartEffect(name, false, this.onAct, IDataParams.Create.Add("calibrate", true).Add("override_scale", 1.6f));
			return effect;
		}
		protected virtual void onAct() {
			if(command !=  null && command.target != null) {
				BattleUnit target = command.target;
				BattleSerializer.ChangesSerializer change = this.command.cmdData.findChanges(target.Id);
				// Without recorded changes for the target, nothing is moved or applied.
				if(change == null) return;
				Geom2d.Vector oldPt = target.CurPos;
				Geom2d.Vector oldAnchor = target.AnchorPoint;
				// findFreePlace can change the anchor, so CurPos becomes the old position offset
				// by old anchor minus new anchor. For example, an old anchor of (10,0) and a new
				// one of (30,0) shift the position by (-20,0).
				command.battle.battleArena.findFreePlace(target);
				Geom2d.Vector newAnchor = target.AnchorPoint;
				target.CurPos = oldPt + (oldAnchor - newAnchor);
				// The changes are applied by an ApplyChangesAction queued on the target with 1 as
				// its time, not applied directly here.
				UnitAction actChange = UnitAction.createAction(target, null, GameEnum.eAnims.IDLE, 1, IDataParams.Create.Add("change", change), typeof(ApplyChangesAction));
				target.addAction(actChange);
				UnitUtils.startMoving(null, target, true, true, new Geom2d.Vector()); // move unit into free space and add to it current action
				// Ties the caster's action to the target's queued move and change.
				owner.waitUnit(target);
			}
		}
	}

	public class SabotageAction : UnitAction {
		public SabotageAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		#region Action stuff
		/// <summary>
		/// With a "wpn" weapon, the owner's clip shows that weapon's frame (the item proto's resId,
		/// or the weapon data's resId when no proto is found) and trashWeapon is called on the
		/// clip.
		/// </summary>
		public override bool onStart() {
			object obj = null;
			if(this.actionParams != null && actionParams.TryGet("wpn", out obj)) {
				BattleWeapon weapon = obj as BattleWeapon;
				var proto = GameData.getItemProto(weapon.wpnData.protoId);
				owner.clip.WeaponFrame = proto == null ? weapon.wpnData.resId : proto.resId;
				owner.clip.trashWeapon();
			}
			return base.onStart();
		}
		protected override void _doAction() {
			base._doAction();
			if(this.command != null && this.command.target != null) {
				// The target plays SABOTAGE_HURT, and that action's TAKE_WEAPON event strips the
				// target's weapon through _onHurtEnd.
				UnitAction actHurt = UnitAction.createAction(command.target, null, GameEnum.eAnims.SABOTAGE_HURT);
				actHurt.addEventListener(GameEvent.TAKE_WEAPON, _onHurtEnd);
				this.command.target.addAction(actHurt);
			}
		}
		protected bool _onHurtEnd(Event evt) {
			// takeWeapon(0) leaves the target with no weapon.
			this.command.target.takeWeapon(0);
			return true;
		}
		/// <summary>
		/// When the animation ends, the owner keeps the "wpn" weapon as CurWeapon, and the clip
		/// frame is left at the weapon data's resId.
		/// </summary>
		protected override void _onAnimEnd() {
			base._onAnimEnd();
			object obj = null;
			if(this.actionParams != null && actionParams.TryGet("wpn", out obj)) {
				BattleWeapon weapon = obj as BattleWeapon;
				this.owner.CurWeapon = weapon;
				var proto = GameData.getItemProto(weapon.wpnData.protoId);
				owner.clip.WeaponFrame = proto == null ? weapon.wpnData.resId : proto.resId;
				owner.clip.WeaponFrame = weapon.wpnData.resId;
			}
		}
		#endregion
	}

	public class StarFallAction : ApplyChangesAction {

		public StarFallAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		protected override void _doAction() {
			base._doAction();
			// The changes come from the parent command passed as "cmd", not from this action's own
			// command.
			BattleCommand parentCmd = actionParams == null ? null : actionParams.Get("cmd") as BattleCommand;
			if(parentCmd != null) {
				// Each known unit other than the owner has its change applied at once and plays a
				// hurt animation with "noMove", so it shakes without rolling, and the owner waits
				// on every such unit.
				foreach(var change in parentCmd.cmdData.changes) {
					BattleUnit unit = parentCmd.battle.getUnit(change.id);
					if(unit == null || unit == owner) {
						continue;
					}
					unit.applyChanges(change, false);
					UnitAction actHurt = UnitAction.createAction(unit, null, unit.CurHurtAnim(), 0,
					                                             new Logic.IDataParams().Add("noMove", true));
					unit.addAction(actHurt);
					owner.waitUnit(unit);
				}
			}
		}
	}

	// vampire ability
	public class VampAction : UnitAction {
		public VampAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Applies the command's results, then plays VAMP_HURT on the target when there is one.
		/// </summary>
		protected override void _doAction() {
			base._doAction();
			if(command != null) {
				command.apply();
				if(command.target != null) {
					UnitAction actCurse = UnitAction.createAction(command.target, null, GameEnum.eAnims.VAMP_HURT);
					command.target.addAction(actCurse);
				}
			}
		}
	}

	// Buff and effect animation of courage, onguard and so on.
	public class ApplyBuffAction : UnitAction {
		public ApplyBuffAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Applies the buff described by a "data" BuffChangeSerializer to the owner; unlike most
		/// actions here, it does not call base._doAction.
		/// </summary>
		protected override void _doAction() {
			if(actionParams != null) {
				BattleSerializer.BuffChangeSerializer data = actionParams.Get("data") as BattleSerializer.BuffChangeSerializer;
				if(data != null) {
					owner.applyBuff(data.buffId, data.change, command);
				}
			}
		}
	}

	// akimbo reload ability
	public class ApplyChangesAction : UnitAction {
		public ApplyChangesAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Applies a "change" entry to the owner. Missing params or a value of another type do
		/// nothing, and base._doAction is not called.
		/// </summary>
		protected override void _doAction() {
			if(actionParams == null) {
				return;
			}
			BattleSerializer.ChangesSerializer change = actionParams.Get("change") as BattleSerializer.ChangesSerializer;
			if(change != null) {
				owner.applyChanges(change);
			}
		}
	}

	public class ApplyCommandAction : UnitAction {
		public ApplyCommandAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Applies the whole command at the act point, after the base step.
		/// </summary>
		protected override void _doAction() {
			base._doAction();
			if(command != null) {
				command.apply();
			}
		}
	}

	public class BuffEffectAction : UnitAction {
		private IEventDispatcher effect;
		/// <summary>
		/// Passed as StartEffect's second argument; true by default, while CurseBuffAction sets it
		/// to false.
		/// </summary>
		protected bool toBack = true;
		public BuffEffectAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// The effect is created before base.onStart, and the action waits on its
		/// BUFF_EFFECT_COMPLETE. The effect is null when there are no params or no "effect" name.
		/// </summary>
		public override bool onStart() {
			this.effect = createBuffEffect();
			this.waitComplete(effect, GameEvent.BUFF_EFFECT_COMPLETE);
			return base.onStart();
		}
		private IEventDispatcher createBuffEffect() {
			if(actionParams != null) {
				// With "useTarget" set, the effect plays on the command's target, otherwise on the
				// owner; the full actionParams are passed to StartEffect as its options.
				BattleUnit unit = actionParams.If("useTarget") ? command.target : this.owner;
				string effectName = actionParams.Get("effect") as string;
				if(!String.IsNullOrEmpty(effectName)) {
					IEventDispatcher effect = unit.HeroObject.StartEffect(effectName, toBack, onAct, actionParams);
					return effect;
				}
			}
			return null;
		}
		/// <summary>
		/// Effect callback: applies a "change" entry to the owner, then dispatches
		/// BUFF_EFFECT_COMPLETE on the effect itself, which ends the wait set up in onStart.
		/// </summary>
		protected virtual void onAct() {
			object obj = null;
			if(this.actionParams != null && actionParams.TryGet("change", out obj)
				&& obj is BattleSerializer.ChangesSerializer) {
				this.owner.applyChanges(obj as BattleSerializer.ChangesSerializer);
			}
			this.effect.dispatchEvent(new Event(GameEvent.BUFF_EFFECT_COMPLETE));
		}
	}
	public class CurseBuffAction : BuffEffectAction {
		public CurseBuffAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
			this.toBack = false;
		}
		/// <summary>
		/// Applies the "data" buff to the owner before the base callback applies any change and
		/// completes the effect.
		/// </summary>
		protected override void onAct() {
			object obj = null;
			if(this.actionParams != null && actionParams.TryGet("data", out obj)
				&& obj is BattleSerializer.BuffChangeSerializer) {
				BattleSerializer.BuffChangeSerializer data = obj as BattleSerializer.BuffChangeSerializer;
				this.owner.applyBuff(data.buffId, data.change, command);
			}
			base.onAct();
		}
	}

	// removes first huntsman-ability buff
	public class HuntsmanRemove : RemoveBuffAction {
		public HuntsmanRemove(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		protected override void _doAction() {
			// hide net effect
			this.owner.HeroObject.NetEffect = false;
			IEventDispatcher efx = this.owner.HeroObject.NetEffectEventDispatcher;
			if(efx != null) {
				// Buff removal in base._doAction is put off until the net effect finishes. With no
				// dispatcher, the buff is removed at once.
				this.waitComplete(efx, GameEvent.ABILITY_EFFECT_COMPLETE);
				efx.addEventListener(GameEvent.ABILITY_EFFECT_COMPLETE, onEffectFinished);
			} else {
				base._doAction();
			}
		}
		/// <summary>
		/// Runs the deferred buff removal once the net effect dispatches ABILITY_EFFECT_COMPLETE.
		/// </summary>
		private bool onEffectFinished(Event evt) {
			base._doAction();
			return true;
		}
	}
	// Removing all buff and effects of any type
	public class RemoveBuffAction : UnitAction {
		/// <summary>
		/// Buff and change are read from actionParams in onStart and used in _doAction, so onStart
		/// must run first.
		/// </summary>
		private BattleSerializer.BuffSerializer buff;
		private BattleSerializer.ChangesSerializer change;
		public RemoveBuffAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		public override bool onStart() {
			// remove buff
			if(actionParams != null) {
				buff = actionParams.Get("buff") as BattleSerializer.BuffSerializer;
				change = actionParams.Get("change") as BattleSerializer.ChangesSerializer;
			}
			return base.onStart();
		}
		protected override void _doAction() {
			if(owner != null && buff != null) {
				// The change is applied only together with a buff removal. A "crit" entry, when
				// present, must be a bool and is passed on as applyChanges' crit flag.
				owner.removeBuff(buff.buffId, command);
				object obj = null;
				bool crit = actionParams == null ? false :
					(actionParams.TryGet("crit", out obj) ? (bool)obj : false);

				if(change != null) {
					owner.applyChanges(change, false, false, crit);
				}
			}
			base._doAction();
		}
	}

	public class CastAction : UnitAction {
		public CastAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Starts the owner's cast only for abilities that cost mana; an ability with mana 0 skips
		/// startCast.
		/// </summary>
		public override bool onStart() {
			BattleSerializer.AbilitySerializer abilityData = command.cmdData as BattleSerializer.AbilitySerializer;
			if(owner != null && abilityData != null && abilityData.mana > 0) {
				owner.startCast();
			}
			return base.onStart();
		}
		/// <summary>
		/// Does not call base._doAction; mana flows through AbilityCmd.changeMana, which dispatches
		/// SPELL and, in fast view, lowers the owner's mana.
		/// </summary>
		protected override void _doAction() {
			// подсыпаем маны в кубышку с этого юнита
			if(command is AbilityCmd) {
				(command as AbilityCmd).changeMana();
			}
		}
	}

	public class DeadAction : UnitAction {
		public DeadAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Completes the command on every Update call while a command is set, then runs the base
		/// update.
		/// </summary>
		public override bool Update(int curFrame, double Progress) {
			if(command != null) {
				command.curAction = null; // unlink action so abilty command can be shutted down
				command.battle.CompleteCommand(command); // complete command so abilty command can be shutted down
			}
			return base.Update(curFrame, Progress);
		}
	}

	public class DisarmHurtAction : UnitAction {
		public DisarmHurtAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		public override bool onStart() {
			// hide weapon
			owner.clip.trashWeapon();
			return base.onStart();
		}
		public override bool onEnd() {
			// remove weapon
			owner.takeWeapon(0);
			return base.onEnd();
		}
	}

	public class EnterAction : UnitAction {
		public EnterAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		public override bool onEnd() {
			// move all units to arena
			if(command is EnterArenaCmd) {
				(command as EnterArenaCmd).moveAllToArena();
			}
			return base.onEnd();
		}
	}

	public class FillBarsAction : UnitAction {
		public FillBarsAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Dispatches HIDE_STATIC_STATE on the owner before the base start.
		/// </summary>
		public override bool onStart() {
			if(owner != null) {
				owner.dispatchEvent(new Event(GameEvent.HIDE_STATIC_STATE));
			}
			return base.onStart();
		}
	}

	public class HitAction : UnitAction {
		/// <summary>
		/// Set in onStart when the animation is THROW; throws take the flying-weapon path in
		/// _doAction instead of the melee reaction.
		/// </summary>
		protected bool isThrow;
		/// <summary>
		/// Index of the next mass-damage target that onAct handles; each call advances it by one.
		/// </summary>
		protected int curMassNum;
		private WeaponObject throwedWeapon;
		public HitAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Animation labels on the hero clip that mark strike moments; act1 also supplies the act
		/// frame for non-mass hits.
		/// </summary>
		public static string[] ACT_LABELS = new string[] { "act1", "act2", "act3", "act4" };
		/// <summary>
		/// The result of base.onStart is ignored, and onStart always returns true.
		/// </summary>
		public override bool onStart() {
			base.onStart();
			isThrow = animType == GameEnum.eAnims.THROW;
			if(animType == GameEnum.eAnims.GRENADE_THROW) {
				this.useShift = false;
			}
			if(!isThrow) {
				BattleSerializer.HitSerializer hit = command == null ? null : command.cmdData as BattleSerializer.HitSerializer;
				if(hit != null) {
					initMultiActs(hit);
					// A non-mass hit that did not land moves the act frame two frames earlier,
					// clamped at 0. For example, an act frame of 1 becomes 0 and one of 6 becomes
					// 4.
					if(!hit.isMass() && !hit.isHit() && actFrame >= 0) {
						actFrame -= 2;
						if(actFrame < 0) {
							actFrame = 0;
						}
					}
					// Label events drive the extra onAct calls; the listener is removed again in
					// both onEnd and clear.
					owner.HeroObject.addEventListener(GameEvent.HERO_ON_LABEL, _doLabel);
				}
				object obj = null;
				// Unless "noMove" is true, a melee weapon makes the owner step to striking
				// distance; calcWeaponSize returns -1 for ranged or missing weapons, and -1 skips
				// the step.
				if(actionParams == null || !actionParams.TryGet("noMove", out obj) || !(bool)obj) {
					int wpnSize = calcWeaponSize();
					moveToWeaponDistance(wpnSize);
				}
			}
			return true;
		}
		public override bool onEnd() {
			if(owner != null && owner.HeroObject != null) {
				owner.HeroObject.removeEventListener(GameEvent.HERO_ON_LABEL, _doLabel);
			}
			return base.onEnd();
		}
		public override void clear() {
			if(owner != null && owner.HeroObject != null) {
				owner.HeroObject.removeEventListener(GameEvent.HERO_ON_LABEL, _doLabel);
			}
			base.clear();
		}
		private void initMultiActs(BattleSerializer.HitSerializer hit) {
			LabelsList labels = owner.HeroObject.Labels;
			if(labels != null) {
				int frame = 0;
				// Only non-mass hits take act1's frame as their act frame; mass hits keep the act
				// frame they already had.
				if(labels.TryToFind(ACT_LABELS[0], out frame) && !hit.isMass()) {
					actFrame = frame;
				}
			}
		}
		private bool _doLabel(Event evt) {
			BattleSerializer.HitSerializer hit = command == null ? null : command.cmdData as BattleSerializer.HitSerializer;
			if(hit == null) {
				return false;
			}
			HeroOnLabelEvent labelEvt = evt as HeroOnLabelEvent;
			if(labelEvt != null) {
				// act1 triggers onAct only for mass hits; act2 to act4 trigger it for mass hits or
				// for hits with damage above 0.
				if(ACT_LABELS[0] == labelEvt.EventName) {
					if(hit.isMass()) {
						onAct();
					}
				} else if(ACT_LABELS[1] == labelEvt.EventName || ACT_LABELS[2] == labelEvt.EventName || ACT_LABELS[3] == labelEvt.EventName) {
					if(hit.isMass() || hit.damage > 0) {
						onAct();
					}
				}
			}
			return false;
		}
		/// <summary>
		/// For a mass hit, each call takes the next entry in hit.targets, restarts that unit on its
		/// mass reaction, has the owner wait on it and lowers its HP for landed damage. Calls past
		/// the end of the list do nothing: with 3 targets and all four labels firing, the fourth
		/// call finds curMassNum at 3. Single-target hits go to DoReaction with false.
		/// </summary>
		private void onAct() {
			if(owner != null && owner.clip != null) {
				BattleSerializer.HitSerializer hit = command.cmdData as BattleSerializer.HitSerializer;
				if(hit.isMass() && hit.targets != null) {
					if(curMassNum < hit.targets.Count) {
						BattleSerializer.MassDamage massDamage = hit.targets[curMassNum];
						curMassNum++;
						if(massDamage != null) {
							BattleUnit target = command.battle.getUnit(massDamage.id);
							UnitAction actHurt = (command as HitCmd).createMassReaction(target, massDamage);
							if(actHurt != null) {
								target.stopCurAction(true);
								target.startAction(actHurt, true);
								owner.waitUnit(target);
							}
							if(massDamage.isHit()) {
								target.ChangeHP(-massDamage.damage, massDamage.isCrit(), 0, massDamage.armorDamage, command.fastView, true);
							}
						}
					}
				} else {
					DoReaction(false);
				}
			}
		}

		protected override void _doAction() {
			base._doAction();
			if(isThrow) {
				// The weapon flies to the target, the reaction runs in onThrowComplete when it
				// lands, and the action waits on the weapon object.
				throwedWeapon = ThrowAction.DoThrow(owner, command.target, command.battle.battleArena, onThrowComplete);
				this.waitComplete(throwedWeapon);
			} else {
				BattleSerializer.HitSerializer hit = command == null ? null : command.cmdData as BattleSerializer.HitSerializer;
				// A mass hit with a negative act frame gets no reaction here; its targets are
				// handled by label events through onAct.
				if(hit == null || !hit.isMass() || actFrame >= 0) {
					DoReaction(true);
				}
			}
		}

		private void onThrowComplete() {
			// Once the arena is gone, the throw ends with no reaction and no detach.
			if(command.battle.battleArena == null) { return; }
			DoReaction(true);
			command.battle.battleArena.dettachWeapon(throwedWeapon);
		}

		/// <summary>
		/// Applies the hit command, plays a weapon hit effect for melee hits that land, and starts
		/// the hurt reaction on the single target or on every mass target; when bChangeHP is set,
		/// the owner waits on them. The arena shakes when a started reaction uses command.target's
		/// current hurt animation and bChangeHP is set.
		/// </summary>
		protected void DoReaction(bool bChangeHP) {
			if(this.command is HitCmd && command.target != null) {
				HitCmd cmd = this.command as HitCmd;
				cmd.apply();
				BattleSerializer.HitSerializer hit = command.cmdData as BattleSerializer.HitSerializer;
				if(hit != null) {
					WeaponProto proto = GameData.getItemProto(hit.wpn) as WeaponProto;
					object obj = null;
					string effectName = null;
					// The effect name comes from an "effect" string, else from "hit_" plus the
					// animation name; createHitEffect falls back to "hit" when that effect does
					// not start.
					if(actionParams != null && actionParams.TryGet("effect", out obj) && obj is string) {
						effectName = (string)obj;
					}
					if(String.IsNullOrEmpty(effectName)) {
						effectName = "hit_" + GameEnum.eAnims_Name(this.animType);
					}
					if(hit.isHit() && proto != null && !proto.isRanged()) {
						// create hit effect
						createHitEffect(effectName, "hit");
					}

					bool shaked = false;
					if(!hit.isMass()) { // если удар по одной цели
						UnitAction actHurt = ((HitCmd)command).createReaction(bChangeHP);
						if(actHurt != null) {
							if(actHurt.animType == command.target.CurHurtAnim() && bChangeHP) {
								shaked = true;
							}
							command.target.stopCurAction(true);
							command.target.startAction(actHurt, true);
							if(bChangeHP) {
								owner.waitUnit(command.target);
							}
							((HitCmd)command).tryCreateBlastEffect(animType, command.target);
						}
					} else { // если удар по многим целям
						if(hit.targets != null) {
							foreach(var unitMagicDamage in hit.targets) {
								BattleUnit target = command.battle.getUnit(unitMagicDamage.id);
								UnitAction actHurt = ((HitCmd)command).createMassReaction(target, unitMagicDamage);
								if(actHurt != null) {
									if(actHurt.animType == command.target.CurHurtAnim() && bChangeHP) {
										shaked = true;
									}
									target.stopCurAction(true);
									target.startAction(actHurt, true);
									if(bChangeHP) {
										owner.waitUnit(target);
									}
									if(target.isFighter()) {
										((HitCmd)command).tryCreateBlastEffect(animType, target);
									}
								}
							}
						}
					}
					if(shaked && command.battle.battleArena != null) {
						command.battle.battleArena.shake(null);
					}
				}
			}
		}
		protected IEventDispatcher createHitEffect(string name, string defaultName) {
			IEventDispatcher effect = null;
			// Only Human hero objects can show weapon effects; for other owners this returns null.
			Human human = owner.HeroObject as Human;
			if(human != null) {
				effect = human.StartWeaponEffect(name);
				if(effect == null) {
					effect = human.StartWeaponEffect(defaultName);
				}
			}
			return effect;
		}
		/// <summary>
		/// Returns -1 unless "data" holds a hit with a melee weapon. A counter-attacked hit adds 15
		/// to the weapon size, so size 40 gives 55.
		/// </summary>
		protected int calcWeaponSize() {
			int wpnSize = -1;
			object obj = null;
			if(actionParams != null && actionParams.TryGet("data", out obj)
				&& obj is BattleSerializer.HitSerializer) {
				var hitData = obj as BattleSerializer.HitSerializer;
				if(hitData != null && hitData.wpn != 0) {
					WeaponProto weapon = GameData.getItemProto(hitData.wpn) as WeaponProto;
					if(weapon != null && !weapon.isRanged()) {
						wpnSize = weapon.size;
						if(hitData.isCounterAttacked()) {
							wpnSize += 15; // to block shield
						}
					}
				}
			}
			return wpnSize;
		}
		private void moveToWeaponDistance(int wpnSize) {
			if(wpnSize >= 0) {
				Geom2d.Vector pt = UnitUtils.battleHitPoint(command.owner, command.target, wpnSize);
				float dist = pt.Magnitude();
				// The tween is skipped when the hit point's magnitude is 5 or less; otherwise the
				// owner moves to it over 0.165 seconds.
				if(dist > 5) {
					TweenEngine.Tween.To(owner, UnitTweenAccessor.POS_XY, 0.165f).Target(pt.x, pt.y)
						.Ease(TweenEngine.Equations.Sine.INOUT).Start(Animations.TweenManagerAccessor.Manager());
				}
			}
		}
	}

	public class HurtAction : UnitAction {
		TweenEngine.Tween tween;
		/// <summary>
		/// Shake amplitude, drawn with Utils.rand2(5, 10) in onStart; the roll offset is computed
		/// from four times this value.
		/// </summary>
		int amplitute;
		TransformChangeModifier transformModifier;
		public HurtAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		public override bool onStart() {
			base.onStart();

			amplitute = Utils.rand2(5, 10); // коэффициент дрожи

			// x position where to roll to
			float to = owner.CurPos.x;
			object obj = null;
			// Any "noMove" entry, whatever its value, keeps the roll target at the current x;
			// unlike HitAction, the value is not checked.
			if(actionParams == null || !actionParams.TryGet("noMove", out obj)) {
				to = UnitUtils.calcHurtOffset(owner, 640f, amplitute * 4);
				
				if(actionParams != null) {
					// A "covered" unit replaces the roll target with the protect offset computed
					// against that unit.
					if(actionParams.TryGet("covered", out obj)
						&& obj is BattleUnit) {
						to = UnitUtils.calcProtectHurtOffset(owner, obj as BattleUnit, amplitute * 4);
					}
				}
			} 

			const float rollTime = 0.5f;
			tween = TweenEngine.Tween.To(owner, UnitTweenAccessor.POS_X, rollTime)
				.Target(to).Ease(TweenEngine.Equations.Sine.OUT).Start(TweenManagerAccessor.Manager());
			tween.SetCallback(delegate(int type, TweenEngine.IBaseTween source) {
				updateHurt();
			});

			// make hero shake by moving sprites inside clip
			transformModifier = new TransformChangeModifier(Matrix2D.identity);
			owner.clip.HeroObject.SetAnimsTransformModifier(transformModifier);
			return true;
		}
		/// <summary>
		/// Shifts the sprites horizontally by a damped sine: three full waves over the tween's
		/// duration, with the amplitude fading linearly to 0. For example, amplitude 8 a quarter of
		/// the way through gives 8 * 0.75 * sin(1.5π) = -6.
		/// </summary>
		protected void updateHurt() {
			if(owner == null || owner.clip == null) { return; }
			float curTime = tween.GetCurrentTime();
			float dur = tween.GetDuration();
			float lifeCoeff = curTime / dur;
			float dy = amplitute * (1-lifeCoeff) * (float)Math.Sin(lifeCoeff * Math.PI * 6.0);
			transformModifier.Transform = Matrix2D.Translate(dy, 0);
		}
		/// <summary>
		/// The shake modifier is removed both on a normal end and in clear, so a dropped action
		/// leaves the sprites unshifted.
		/// </summary>
		public override bool onEnd() {
			if(owner != null) {
				owner.clip.HeroObject.SetAnimsTransformModifier(null);
			}
			return base.onEnd();
		}
		public override void clear() {
			if(owner != null) {
				owner.clip.HeroObject.SetAnimsTransformModifier(null);
			}
			base.clear();
		}
	}
	public class HurtShockAction : HurtAction {
		public HurtShockAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Starts the electro effect on the owner, then runs the normal hurt roll and shake.
		/// </summary>
		public override bool onStart() {
			// play sound and add effect
			if(owner != null && owner.clip != null) {
				owner.clip.HeroObject.StartEffect("effect_hurt_electro", false, null, IDataParams.Create.Add("calibrate", true));
			}
			return base.onStart();
		}
	}

	public class MoveAction : UnitAction {
		/// <summary>
		/// Makes REORGANIZE fire only once at the halfway point; onEnd sends it again.
		/// </summary>
		private bool zOrderUpdated = false;
		private Geom2d.Vector start = new Geom2d.Vector();
		private Geom2d.Vector end = new Geom2d.Vector();
		public MoveAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		public override bool onStart() {
			if(owner != null) {
				// initialize times and speed
				if(this.actionParams == null) { 
					return true; 
				}
				object spawnPt = this.actionParams.Get("movePt");
				object speed = this.actionParams.Get("speed");
				object speedCoeff = this.actionParams.Get("speedCoeff");
				if(spawnPt == null || !(spawnPt is Geom2d.Vector) ||
					speed == null || !(speed is double) ||
				   	speedCoeff == null || !(speedCoeff is double)) {
					return true;
				}
				Geom2d.Vector pt = (Geom2d.Vector)spawnPt;

				start = owner.CurPos;
				end = pt;

				// Speed comes from the "speed" param if it is above 0, else from the owner's speed
				// if that is above 0, else it is 1; a NaN coefficient is ignored.
				double spd = 1.0 ;
				if(owner.speed > 0) { spd = owner.speed;} 
				if((double)speed > 0) { spd = (double)speed; }

				double sc = (double)speedCoeff;
				bool isSpcNaN = Double.IsNaN(sc);
				if(!isSpcNaN) {
					spd *= sc; 
				}

				// Duration is distance over speed times 0.001, treating speed as units per
				// millisecond. For example, 300 units at 0.5 give 0.6 seconds.
				this.timeSeconds = (start - end).Magnitude() / spd * 0.001;

				// check moving direction
				bool flp = end.x < start.x;
				if(owner.clip.Flip) {
					flp = !flp;
				}
				flip = flp;
			}

			// start move animation
			base.onStart();

			zOrderUpdated = false;
			return true;
		}
		public override bool Update(int curFrame, double Progress) {
			base.Update(curFrame, Progress);
			if(owner != null) {
				// update position
				Geom2d.Vector pos = Geom2d.Vector.Lerp(start, end, (float)Progress);
				// Progress 0.5 is the halfway point, where the unit's draw order is reorganized
				// once.
				if(Progress >= 0.5 && !zOrderUpdated) {
					owner.dispatchEvent(new BattleUnitEvent(GameEvent.REORGANIZE));
					zOrderUpdated = true;
				}
				owner.SetCurPos(pos.x, pos.y);
			}
			return true;
		}
		public override bool onEnd() {
			if(owner != null) {
				owner.dispatchEvent(new BattleUnitEvent(GameEvent.REORGANIZE));
				object obj = null;
				// With a "ca" entry, the target receives SHUT_DOWN_ABILITY and the owner is not
				// snapped to the end point.
				if(command != null && actionParams != null && actionParams.TryGet("ca", out obj)) {
					command.target.dispatchEvent(new BattleUnitEvent(GameEvent.SHUT_DOWN_ABILITY, command));
				} else {
					owner.SetCurPos(end.x, end.y);
				}
			}
			return base.onEnd();
		}
	}
	public class MoneySmellCastAct : CastAction {
		public MoneySmellCastAct(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Plays the money effect on the owner after CastAction's mana step, with flipping
		/// prevented.
		/// </summary>
		protected override void _doAction() {
			base._doAction();
			owner.clip.HeroObject.StartEffect("effect_money_power", false, null, IDataParams.Create.Add("calibrate", true).Add("prevent_flip", true));
		}
	}

	public class ShowAction : UnitAction {
		public ShowAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		public override bool onStart() {
			base.onStart();
			if(owner != null && actionParams != null) {
				// "protoId" must be present as a boxed int; it is the weapon proto the owner
				// takes.
				int protoId = (int)actionParams.Get("protoId");
				owner.takeWeapon(protoId, command.fastView);
			}
			return true;
		}
	}

	class SummonAction : UnitAction {

		public SummonAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		/// <summary>
		/// Returns false when "pet" is missing or not a BattleUnit, though takePet is still called
		/// with the proto id.
		/// </summary>
		public override bool onStart() {
			base.onStart();
			var petUnit = this.actionParams.Get("pet") as BattleUnit;
			int protoId = (int)actionParams.Get("protoId");
			owner.takePet(protoId, petUnit, command.fastView);
			return petUnit != null;
		}
	}

	public class ThrowAction : UnitAction {

		/// <summary>
		/// Flight time of a thrown weapon, used by DoThrow for both ThrowAction and HitAction
		/// throws.
		/// </summary>
		public const float FULL_THROW_TIME = 0.3f;

		private WeaponObject weapon;

		public ThrowAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		protected override void _doAction() {
			base._doAction();

			// show weapon
			weapon = DoThrow(owner, command.target, command.battle.battleArena, onThrowComplete);
			this.waitComplete(weapon);
			// The owner's weapon is cleared right after the throw starts.
			owner.takeWeapon(0, command.fastView);
		}

		/// <summary>
		/// Flies the thrower's weapon to the throw point with a rotation angle of 2π, negated when
		/// the clip is flipped, and attaches it to the arena. Non-Human throwers get null, with
		/// nothing attached and handler never called.
		/// </summary>
		public static WeaponObject DoThrow(BattleUnit thrower, BattleUnit target, Gui.BattleArenaForm arena, Action handler) {
			var human = thrower == null ? null : thrower.HeroObject as Human;
			if(human != null) {
				Geom2d.Vector toPt = UnitUtils.calcThrowPoint(thrower, target);
				const float fullRotations = 2; // два оборота
				float angle = fullRotations * (human.Flip ? -(float)Math.PI : (float)Math.PI);
				var weaponObj = human.ThrowWeapon(FULL_THROW_TIME, toPt.x, toPt.y, angle, handler);
				arena.attachWeapon(weaponObj);
				return weaponObj;
			}
			return null;
		}

		private void onThrowComplete() {
			// if nobody defended, apply attack
			if(command.battle.battleArena == null) { return; }
			BattleSerializer.ThrowSerializer hit = command.cmdData as BattleSerializer.ThrowSerializer;
			// With damage 0, nothing is applied and no hurt plays; in every case the weapon is
			// detached and deconstructed.
			if(hit != null && hit.damage != 0) {
				command.apply();
				command.battle.battleArena.shake(null);
				// start hurt anim
				UnitAction actHurt = UnitAction.createAction(command.target, null, command.target.CurHurtAnim());
				command.target.startAction(actHurt);
				command.owner.waitUnit(command.target);
			}
			command.battle.battleArena.dettachWeapon(weapon);
			weapon.Deconstruct();
		}
	}

	public class TrashAction : UnitAction {
		public delegate void trashHandler();
		public TrashAction(BattleCommand command, BattleUnit owner, GameEnum.eAnims animType, double timeSeconds /* real seconds */, IDataParams actionParams)
			: base(command, owner, animType, timeSeconds, actionParams) {
		}
		public override bool onStart() {
			return base.onStart();
		}
		/// <summary>
		/// At the end, calls a "func" trashHandler instead of command.apply when one is given; it
		/// returns true whatever base.onEnd returned.
		/// </summary>
		public override bool onEnd() {
			base.onEnd();
			object obj = null;
			if(this.actionParams != null && actionParams.TryGet("func", out obj)
				&& obj is trashHandler) {
				trashHandler handler = obj as trashHandler;
				handler.Invoke();
			} else {
				command.apply();
			}
			return true;
		}
	}
}
