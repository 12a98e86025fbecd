/*
 * Drives one fighter on the battle screen: it holds the unit's stats, status flags, weapons and
 * buffs, and turns server change records into hit-point, mana and stat events and animation or
 * color effects on the attached clip. init must run before the other methods, since it creates the
 * clip that nearly all of them use. Each tick, Quant either returns the unit to its idle pose or
 * advances the current action. It also moves through a queue of actions and can hold the last
 * action until other units it waits on report that all their actions are done. Buffs are counted
 * per ability name, so a visual effect switches on with the first buff of a kind and off only
 * after the last one is removed.
 */
using Animations;
using Logic;
using System.Collections.Generic;
using System.Linq;
using Geom2d;
using UnityEngine;
using System;
using Units;

namespace Battle
{
	/// <summary>
	/// Other objects learn of HP, mana, stat, weapon, buff and animation changes through events
	/// dispatched here.
	/// </summary>
	public class BattleUnit : EventDispatcher
	{
		private Gui.BattleArenaForm	_battleArena;

		// teams
		public const int TEAM_ID_LEFT = 0;
		public const int TEAM_ID_RIGHT = 1;

		public enum TeamSide
		{
			LeftTeam = TEAM_ID_LEFT,
			RightTeam = TEAM_ID_RIGHT
		}
		/// <summary>
		/// Count of team ids, one past the highest of TEAM_ID_LEFT and TEAM_ID_RIGHT.
		/// </summary>
		public const int TEAM_ID_MAX = 2;
		// attacker/defender
		public const int TEAM_ATTACKER = 0;
		public const int TEAM_DEFENDER = 1;

		/// <summary>
		/// Clip size used by init when InitData.size is zero.
		/// </summary>
		public const int DEFAULT_UNIT_HEIGHT = 82;

		#region types

		/// <summary>
		/// init takes the unit type by casting the serializer's numeric Type to this enum.
		/// </summary>
		public enum eUnits
		{
			UNIT_NONE = 0,
			UNIT_TYPE_HERO = 1,
			UNIT_TYPE_PET = 2,
			UNIT_TYPE_NPC = 3,
			UNIT_TYPE_MAX = 4
		}

		#endregion

		#region properties
		public int Id { get; private set; }
		public int teamId { get; private set; }
		public eUnits unitType { get; private set; }
		public bool isWinner { get; set; }
		public bool isStunned { get; private set; }
		public bool isSleeping { get; private set; }
		public bool isParalyzed { get; private set; }
		public bool isCocon { get; private set; }
		public bool isGraved { get; private set; }
		public bool isNet { get; private set; }
		public bool isFreezed { get; private set; }
		public bool isBeton { get; private set; }

		public string name { get; private set; }
		public string resourceId { get; private set; }

		public double speed { get; private set; }
		public int hitPoints { get; private set; }
		public int hitPointsMax { get; private set; }
		public int manaPoints { get; private set; }
		public int manaPointsMax { get; private set; }

		public UnitClip clip { get; private set; }

		public GameEnum.eAnims currentAnimation
		{
			get { return _currentAtimationID; }
		}


		/// <summary>
		/// When left at UNKNOWN, curDeathAnim falls back to DEATH.
		/// </summary>
		public GameEnum.eAnims alternativeDeathAnim = GameEnum.eAnims.UNKNOWN;
		/// <summary>
		/// Last label passed to Animate; it serves as the "old" value in ANIMATION_CHANGED events.
		/// </summary>
		private GameEnum.eAnims	_currentAtimationID = GameEnum.eAnims.IDLE;

		/// <summary>
		/// Offset between the logical position (CurPos) and the hero object's raw screen position.
		/// </summary>
		public Geom2d.Vector AnchorPoint
		{
			get { return _anchorPoint; }
			set { _anchorPoint = value; }
		}

		#endregion

		/// <summary>
		/// Id and teamId start at -1 and hit points at 100 until init copies real values from the
		/// serializer.
		/// </summary>
		public BattleUnit()
		{
			Battle.BattleUnitTweenAsseccor.Registrate();

			Id = -1;
			teamId = -1;
			hitPoints = 100;
			unitType = eUnits.UNIT_NONE;
		}

		public void Destroy()
		{
		}

		// Animation
		private UnitAction _currentAction;
		/// <summary>
		/// Actions queued behind _currentAction, started in FIFO order by updateAnimFrame.
		/// </summary>
		private List<UnitAction> _actions = new List<UnitAction>();

		/// <summary>
		/// Both the hero object and this unit get this unit's ToString text as dispatcher debug
		/// info, so call this after Id, team and name are set if the text should carry them.
		/// </summary>
		public	void setUnitClip(UnitClip clip)
		{
			this.clip = clip;
			clip.HeroObject.setDispatcherDebugInfo(ToString());

			this.setDispatcherDebugInfo(ToString());
		}

		/// <summary>
		/// Handle whose Fetch gives the serializer this unit was built from; getSerializer reads it
		/// again on each call.
		/// </summary>
		protected UnitProvider.UnitHandler _unitSerializerHandler;
		public HeroBase baseHero;
		public HeroBase actualHero;
		public bool isBattleFinished;

		/// <summary>
		/// Returns whatever the handle holds now, which may differ from the serializer seen in
		/// init.
		/// </summary>
		public BattleSerializer.UnitSerializer getSerializer()
		{
			return _unitSerializerHandler.Fetch;
		}

		/// <summary>
		/// size and speed count as unset when zero, and init then keeps its defaults.
		/// </summary>
		public class InitData
		{
			public int size;
			public int speed;
			public UnitData unitData;
			public string resId = string.Empty;
		}

		/// <summary>
		/// If the handle yields no serializer or initData is null, only the handle is stored and
		/// the unit keeps its constructor defaults (no clip, Id -1).
		/// </summary>
		public void init(int teamId, UnitProvider.UnitHandler unitHandler, InitData initData)
		{
			this._unitSerializerHandler = unitHandler;
			var unitSerializer = unitHandler.Fetch;
			if (unitSerializer == null || initData == null)
				return;

			this.Id = unitSerializer.Id;
			this.teamId = teamId;
			unitType = (eUnits)unitSerializer.Type;
			// A zero Hp leaves the default 100 in place and hitPointsMax at 0; a zero HpMax falls
			// back to the current Hp, e.g. Hp 80, HpMax 0 gives 80/80.
			if (unitSerializer.Hp != 0)
			{
				hitPoints = unitSerializer.Hp;
				hitPointsMax = unitSerializer.HpMax != 0 ? unitSerializer.HpMax : this.hitPoints;
			}
			manaPoints = unitSerializer.Mana;
			manaPointsMax = unitSerializer.ManaMax;
			name = unitSerializer.Name;
			resourceId = initData.resId;

			if (clip == null)
			{
				this.setUnitClip(new UnitClip(0, 0, this.unitType, resourceId));
			}
			// An existing clip is reused; only its size and flip are reset.
			clip.setUnitSize(initData.size != 0 ? initData.size : BattleUnit.DEFAULT_UNIT_HEIGHT);

			// Speed comes as a percentage, e.g. 150 becomes 1.5; zero leaves speed untouched.
			if (initData.speed != 0)
				speed = (double)initData.speed / 100.0;

			// Units of the right team are drawn mirrored.
			clip.Flip = teamId == TEAM_ID_RIGHT;

			clip.HeroObject.Name = this.ToString();

			// init unit equip
			if (initData.unitData != null)
			{
				// Equipment is copied to the clip and applied at once through updateUnitData.
				clip.unitData = initData.unitData;
				clip.updateUnitData();
			}

			// init weapons and pets
			parseWeapons(unitSerializer.NativeWeapons, true/*native weapon*/);

			// parse real weapons
			var hs = unitSerializer as BattleSerializer.HeroSerializer;
			// Only heroes and NPCs get weapon lists and HeroBase stats; both copies start from the
			// same base data, and applyChanges later edits only actualHero.
			if (hs != null)
			{
				parseWeapons(hs.Weapons, false);
				baseHero = new HeroBase();
				actualHero = new HeroBase();
				baseHero.init(hs.BaseSerialiser);
				actualHero.init(hs.BaseSerialiser);
			}
			var ns = unitSerializer as BattleSerializer.NPCSerializer;
			if (ns != null)
			{
				parseWeapons(ns.Weapons, false);
				baseHero = new HeroBase();
				actualHero = new HeroBase();
				baseHero.init(ns.BaseSerialiser);
				actualHero.init(ns.BaseSerialiser);
			}

			// The next GoToNextAnimFrame rebuilds geometry for the new clip.
			mNeedToPrepareGeometry = true;
		}

		// properties
		private Dictionary<int /*prtotype id*/, BattleItem> weaponMap = new Dictionary<int, BattleItem>();
		/// <summary>
		/// Holds only non-native items, while weaponMap holds native and non-native alike, keyed by
		/// proto id.
		/// </summary>
		public List<BattleItem> weaponArray = new List<BattleItem>();
		/// <summary>
		/// Units whose ALL_ACTIONS_COMPLETED this unit waits for before letting go of its last
		/// action.
		/// </summary>
		private List<BattleUnit>	_waitUnits = new List<BattleUnit>();
		/// <summary>
		/// Replaced whole by applyItemEffects.
		/// </summary>
		private List<int> itemEffects = new List<int>();

		Geom2d.Vector _anchorPoint = new Geom2d.Vector();

		/// <summary>
		/// Active buffs in the order they were added; several may share one ability.
		/// </summary>
		public List<BattleSerializer.BuffSerializer> buffs = new List<BattleSerializer.BuffSerializer>();
		/// <summary>
		/// Number of active buffs per ability short name; it decides when a visual effect turns on
		/// or off.
		/// </summary>
		private Dictionary<string, int> buffEffects = new Dictionary<string, int>();


		/// <summary>
		/// Drops current and queued actions without calling their end handlers, unsubscribes from
		/// waited units and clears the clip; needs a clip.
		/// </summary>
		public void clear()
		{
			this.clearActions();
			this.clearWaitUnits();
			clip.Clear();
		}
		
		/// <summary>
		/// The fallback width 45 is used only before a clip exists.
		/// </summary>
		public float unitSize
		{
			get { return clip != null ? clip.getUnitWidth() : 45; }
		}

		/// <summary>
		/// Items whose type is neither weapon nor pet are skipped; proto ids must be unique across
		/// the native and real lists, since Dictionary.Add throws on a repeated key.
		/// </summary>
		private void parseWeapons(List<BattleSerializer.ItemSerializer> weaponItems, bool isNative)
		{
			if (weaponItems == null || weaponItems.Count == 0)
				return;
			foreach (var ws in weaponItems)
			{
				BattleItem item = null;
				// The isNative flag is kept only on weapons; takeWeapon reads it to decide whether
				// a weapon counts as used.
				if (ws.type == (int)Logic.GameEnum.eItems.ITEM_WEAPON)
				{
					item = new BattleWeapon(ws);
					(item as BattleWeapon).isNative = isNative;
				}
				else if (ws.type == (int)Logic.GameEnum.eItems.ITEM_PET)
					item = new BattlePet(ws);
				if (item == null)
					continue;
				// Native weapons are left out of weaponArray but can still be found through
				// getWeapon.
				if(!isNative)
					weaponArray.Add(item);
				weaponMap.Add(ws.protoId, item);
			}
		}

		public void load()
		{
		}

		public bool isHero() { return unitType == eUnits.UNIT_TYPE_HERO; }
		public bool isPet() { return unitType == eUnits.UNIT_TYPE_PET; }
		public bool isNpc() { return unitType == eUnits.UNIT_TYPE_NPC; }
		public bool isFighter() { return isHero() || isNpc(); }

		// message handlers

		public void Quant()
		{
			// With no action running, the unit is brought back to its idle pose, which may be
			// death, win or a status pose.
			if (_currentAction == null)
			{
				// CurIdleAnim has side effects for dead or winning units: the first call clears
				// stun, sleep and paralysis and may start a COCOON_END, GRAVE_END or BETON_END
				// action, so later ticks take the action branch until that action finishes.
				var idleAnimType = CurIdleAnim();

				string stateName = GameEnum.eAnims_Name(idleAnimType);
				// If the idle state is already set but paused, as updateAnimFrame leaves a clip
				// after a finished untimed action, playback resumes instead of restarting.
				if (this.clip.HeroObject.Action != stateName)
					Animate(idleAnimType);
				else if (!this.clip.HeroObject.IsPlaying)
					this.clip.HeroObject.IsPlaying = true;
			}

			// Runs on every tick, whether the idle branch ran or not.
			updateAnimFrame();
		}

		/// <summary>
		/// A unit counts as busy while an action runs or one is queued; waitUnit relies on this.
		/// </summary>
		public bool hasActions()
		{
			return (_currentAction != null || _actions.Count > 0);
		}

		public bool addAction(UnitAction act)
		{
			if (act == null) return false;

			// With nothing running the action starts at once; otherwise it waits its turn in the
			// queue.
			if (_currentAction == null)
				startAction(act);
			else
			{
				_actions.Add(act);
			}
			return true;
		}

		public bool startAction(UnitAction act)
		{
			return startAction(act, false);
		}

		/// <summary>
		/// Replaces any current action; one that has not yet ended is dropped without its onEnd
		/// call and with an error in the log.
		/// </summary>
		public bool startAction(UnitAction act, bool bForceAnimate)
		{
			if (act == null)
				return false;

			// Wall-clock start in ticks; updateAnimFrame measures timed actions (timeSeconds > 0)
			// from here.
			act.startTime = System.DateTime.Now.Ticks;

			if (_currentAction != null && !_currentAction.onEnded)
			{
				Log.e("Force start action! Existing action " + _currentAction.ToString());
				_currentAction = null;
			}
			_currentAction = act;

			GameEnum.eAnims anim = act.animType;
			// Units holding a big weapon use RUN_BIG in place of RUN.
			if (act.animType == GameEnum.eAnims.RUN && clip.IsWeaponBig())
				anim = GameEnum.eAnims.RUN_BIG;
			Animate(anim, bForceAnimate, act.continueAnimation);
			
			// The result is whatever the action's onStart returns.
			if (act.onStart()) return true;
			return false;
		}

		public void clearActions()
		{
			if (_currentAction != null)
			{
				_currentAction.clearHandlers();
			}
			// Handlers are cleared first, so the current action is dropped without onEnd being
			// called.
			stopCurAction(false, false);
			foreach (UnitAction act in _actions)
				act.clearHandlers();
			_actions.Clear();
		}

		public void stopCurAction(bool callEndFunc = true)
		{
			stopCurAction(callEndFunc, false);
		}

		/// <summary>
		/// With checkForLast and a command attached, the action is kept while the queue or the wait
		/// list still holds anything, and only then is it released from both the unit and its
		/// command.
		/// </summary>
		public void stopCurAction(bool callEndFunc, bool checkForLast)
		{
			if (_currentAction == null)
				return;

			// onEnd is called at most once here, guarded by onEnded.
			if (callEndFunc && _currentAction.onEnded == false)
				_currentAction.onEnd();

			var curCommand = _currentAction.command;
			if (checkForLast && curCommand != null)
			{
				if (_actions.Count == 0 && !_hasWaitUnits())
				{
					curCommand.curAction = null;
					_currentAction = null;
				}
			}
			else
			{
				_currentAction = null;
			}
		}

		private bool _hasWaitUnits()
		{
			return (_waitUnits != null && _waitUnits.Count > 0);
		}

		private bool _isWaitUnit(BattleUnit unit)
		{
			if (_waitUnits == null)
				return false;
			foreach (var u in _waitUnits)
				if (u == unit)
					return true;
			return false;
		}

		/// <summary>
		/// Only a unit that still has actions and is not already in the list is added; the return
		/// value says whether it was.
		/// </summary>
		public bool waitUnit(BattleUnit unit)
		{
			// If the other unit is idle, there is nothing to wait for and no listener is attached.
			if (unit != null && unit.hasActions() && !_isWaitUnit(unit))
			{
				unit.addEventListener(GameEvent.BATTLE__UNIT__ALL_ACTIONS_COMPLETED, _onWaitUnit);
				_waitUnits.Add(unit);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Handler for a waited unit's ALL_ACTIONS_COMPLETED; the event's owner is the unit removed
		/// from the list.
		/// </summary>
		private bool _onWaitUnit(Logic.Event evt)
		{
			var unit = evt.owner as BattleUnit;
			if (unit != null)
				removeWaitUnit(unit);

			return true;
		}

		private bool removeWaitUnit(BattleUnit unit)
		{
			return _waitUnits == null ? false : _waitUnits.Remove(unit);
		}

		/// <summary>
		/// Removes the listeners added by waitUnit before emptying the list.
		/// </summary>
		public void clearWaitUnits()
		{
			foreach (var u in _waitUnits)
			{
				u.removeEventListener(GameEvent.BATTLE__UNIT__ALL_ACTIONS_COMPLETED, _onWaitUnit);
			}
			_waitUnits.Clear();
		}

		public void Unload()
		{
			if (this.clip != null)
				this.clip.Unload();

		}

		/// <summary>
		/// The delta is added without any clamp to 0 or manaPointsMax; a zero delta sends no event.
		/// </summary>
		public void ChangeMana(int Delta, bool fastView)
		{
			manaPoints += Delta;
			// The event carries the current action's command, or null when idle.
			if (Delta != 0)
			{
				var cmd = _currentAction != null ? _currentAction.command : null;
				dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__MANA_CHANGED, cmd, new Logic.IDataParams().Add("dmp", Delta), fastView));
			}
		}

		/// <summary>
		/// Returns true when the unit has 0 HP afterwards, even if the delta was zero or positive.
		/// </summary>
		public bool ChangeHP(int HPDelta, bool crit, int blockHP, int armoredHP, bool fastView, bool removeHitBuffs)
		{
			bool isHitted = false;
			// The event below still carries the raw delta; clamping follows it, e.g. 30 HP with a
			// delta of -50 reports dhp -50 and then lands at 0.
			hitPoints += HPDelta;
			if (HPDelta != 0)
			{
				BattleCommand cmd = _currentAction != null ? _currentAction.command : null;
				dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__HP_CHANGED, cmd, new Logic.IDataParams()
					.Add("dhp", HPDelta)
					.Add("block", blockHP)
					.Add("armor", armoredHP)
					.Add("crit", crit)
					, fastView ));

				if (HPDelta < 0)
				{
					isHitted = true;
					animateShield();
				}
			}
			// Negative totals are clamped to zero after the event has been dispatched.
			if (hitPoints < 0)
				hitPoints = 0;

			// Pets show a fraction bar, e.g. 30 of 120 HP gives 0.25.
			if (isHitted && unitType == eUnits.UNIT_TYPE_PET)
			{
				(clip.HeroObject as Animations.Pet).ShowHpBar((float)hitPoints / hitPointsMax);
			}


			// Only a loss can clear status effects: death clears sleep, freeze, poison, dirt,
			// ghost and net, while removeHitBuffs alone clears only sleep and freeze.
			bool died = (hitPoints <= 0);
			if (HPDelta < 0)
			{
				if (died || removeHitBuffs)
				{
					Sleep(false);
					Freeze(false);
					if (died)
					{
						Poison(false);
						Ditry(false);
						Ghost(false);
						Net(false);
					}
					
				}
			}

			return died;
		}

		/// <summary>
		/// Applies this unit's changes of a weapon effect.
		/// </summary>
		public void applyWeaponEffect(BattleCommand cmd, BattleSerializer.WeaponEffectSerializer data)
		{
			// Only this unit's entry is applied; if the effect has none for this Id, nothing
			// happens.
			BattleSerializer.ChangesSerializer ch = data.findChanges(Id);
			if (ch != null)
				applyChanges(ch, cmd.fastView);
		}

		public void applyChanges(BattleSerializer.ChangesSerializer data, bool fastView = false)
		{
			applyChanges(data, fastView, false, false);
		}

		/// <summary>
		/// The fields hold absolute new values, with negatives meaning "unchanged"; e.g. 100 HP and
		/// data.hp 70 gives ChangeHP(-30).
		/// </summary>
		public void applyChanges(BattleSerializer.ChangesSerializer data, bool fastView, bool removeHitBuffs, bool crit)
		{
			if (data == null) return;

			// crit is set when either the caller or the data marks it.
			if (data.hp >= 0)
			{
				ChangeHP(data.hp - hitPoints, crit || data.crit, data.blockedDamage, data.armoredDamage, fastView, removeHitBuffs);
			}
			if (data.mana >= 0)
			{
				ChangeMana(data.mana - manaPoints, fastView);
			}
			// Stat updates go to actualHero only, which stays null for units that are neither hero
			// nor NPC.
			if (data.str >= 0 || data.dex >= 0 || data.vit >= 0 || data.tal >= 0)
			{
				if (data.str >= 0) actualHero.str = data.str;
				if (data.dex >= 0) actualHero.dex = data.dex;
				if (data.vit >= 0) actualHero.vit = data.vit;
				if (data.tal >= 0) actualHero.talent = data.tal;
				dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__STATS_CHANGED, null, null, fastView));
			}

			// A disarm empties the unit's hands here only when fastView is set.
			if (data.disarmed && fastView)
				takeWeapon(0, fastView);
		}

		#region Character

		public void Animate(GameEnum.eAnims labelID)
		{
			Animate(labelID, false, false);
		}

		/// <summary>
		/// With no clip yet, nothing is played and no event is sent.
		/// </summary>
		public void Animate(GameEnum.eAnims labelID, bool bForceAnimate, bool continueAnimation)
		{
			if (clip == null)
				return;

			clip.needContinueAnimation = continueAnimation;
			// IDLE is passed as the fallback label for SetCurAnim.
			clip.SetCurAnim(labelID, bForceAnimate, true, GameEnum.eAnims.IDLE);

			// Only one status overlay is refreshed, in the order stun, sleep, paralysis; a net
			// hides all of them, and sleep and paralysis show only while the idle label plays.
			if (isStunned)
				clip.HeroObject.StunEffect = !HasNet;
			else if (isSleeping)
				clip.HeroObject.SleepEffect = !HasNet && labelID == CurIdleAnim();
			else if (isParalyzed)
				clip.HeroObject.ParalyzeEffect = !HasNet && labelID == CurIdleAnim();

			// force makes the color change immediate rather than fading over half a second.
			ApplyColorEffect(true);
			// The event fires only when the label changes; replaying the same label sends none.
			if (labelID != _currentAtimationID)
				dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__ANIMATION_CHANGED, null, new Logic.IDataParams().Add("cur", labelID).Add("old", _currentAtimationID)));
			_currentAtimationID = labelID;
		}

		public bool IsAlive { get { return hitPoints > 0; } }
		public bool IsDead { get { return hitPoints <= 0; } }
		public bool IsLeft { get { return teamId == TEAM_ID_LEFT; } }
		public bool IsRight { get { return teamId == TEAM_ID_RIGHT; } }
		public bool IsHero { get { return unitType == eUnits.UNIT_TYPE_HERO; } }
		public bool IsPet { get { return unitType == eUnits.UNIT_TYPE_PET; } }

		/// <summary>
		/// Reads the flag on the hero object itself, not isNet.
		/// </summary>
		public bool HasNet { get { return HeroObject.NetEffect; } }
		public void Net(bool val)
		{
			isNet = val;
			HeroObject.NetEffect = val;
		}

		/// <summary>
		/// Shows the net again when isNet is set and the hero object lost it; nothing is done when
		/// isNet is false.
		/// </summary>
		public void updateNet()
		{
			if (isNet)
				HeroObject.NetEffect = true;
		}

		public void setShield(bool val)
		{
			this.HeroObject.ForceFieldEffect = val;
		}

		public void animateShield()
		{
			this.HeroObject.ForceFieldEffectAnimate();
		}

		/// <summary>
		/// Freeze sets isFreezed and the visual effect together, with no check for change.
		/// </summary>
		public bool IsFreezed { get { return isFreezed; } }
		public void Cocoon(bool val) { if (isCocon != val) isCocon = val; }
		public void Grave(bool val) { if (isGraved != val) isGraved = val; }
		/// <summary>
		/// Cocoon and Grave above only flip flags; poses follow from CurIdleAnim and CurHurtAnim.
		/// </summary>
		public GameEnum.eAnims curDeathAnim() { return alternativeDeathAnim != GameEnum.eAnims.UNKNOWN ? alternativeDeathAnim : GameEnum.eAnims.DEATH; }

		public GameEnum.eAnims CurHurtAnim() { return CurHurtAnim(GameEnum.eAnims.HURT); }
		/// <summary>
		/// Encasing states take priority in the order cocoon, grave, beton; otherwise defAnim is
		/// returned.
		/// </summary>
		public GameEnum.eAnims CurHurtAnim(GameEnum.eAnims defAnim)
		{
			GameEnum.eAnims animID = defAnim;
			if (isCocon)
				animID = GameEnum.eAnims.COCOON_HURT;
			else if (isGraved)
				animID = GameEnum.eAnims.GRAVE_HURT;
			else if (isBeton)
				animID = GameEnum.eAnims.BETON_HURT;

			return animID;
		}

		/// <summary>
		/// Priority: dead, then winner (except pets), cocoon, grave, beton, then stun, sleep or
		/// pump mapped to STUN; IDLE otherwise.
		/// </summary>
		public GameEnum.eAnims CurIdleAnim()
		{
			GameEnum.eAnims animID = GameEnum.eAnims.IDLE;

			// Dead and winning units go through _removeBuffEffects, which changes state as well as
			// choosing the label.
			if (IsDead)
				animID = _removeBuffEffects(curDeathAnim());
			else if (isWinner && !IsPet)
				animID = _removeBuffEffects(GameEnum.eAnims.WIN);
			else if (isCocon)
				animID = GameEnum.eAnims.COCOON;
			else if (isGraved)
				animID = GameEnum.eAnims.GRAVE;
			else if (isBeton)
				animID = GameEnum.eAnims.BETON_IDLE;
			else if (isStunned || isSleeping || isPump)
				animID = GameEnum.eAnims.STUN;

			return animID;
		}

		/// <summary>
		/// Clears stun, sleep and paralysis; if the unit is encased it drops that state and starts
		/// its END action, e.g. a dead cocooned unit returns COCOON_END and plays it before the
		/// death pose.
		/// </summary>
		private GameEnum.eAnims _removeBuffEffects(GameEnum.eAnims animId)
		{
			Stun(false);
			Sleep(false);
			Paralyze(false);

			// Only one encasing state is checked, in the order cocoon, grave, beton.
			UnitAction afterAnim = null;
			if (isCocon)
			{
				Cocoon(false);
				animId = GameEnum.eAnims.COCOON_END;
				afterAnim = UnitAction.createAction(this, null, animId);
			}
			else if (isGraved)
			{
				Grave(false);
				animId = GameEnum.eAnims.GRAVE_END;
				afterAnim = UnitAction.createAction(this, null, animId);
			}
			else if (isBeton)
			{
				Beton(false);
				animId = GameEnum.eAnims.BETON_END;
				afterAnim = UnitAction.createAction(this, null, animId);
			}

			// startAction makes the END action current, so Quant stops choosing an idle pose until
			// it is done.
			if (afterAnim != null)
				startAction(afterAnim);
			return animId;
		}


		// called by buffs effects
		public void Stun(bool val)
		{
			// Nothing happens when the value is unchanged; while a net is shown the stun overlay
			// stays hidden.
			if (isStunned != val)
			{
				isStunned = val;

				if (isStunned)
					clip.HeroObject.StunEffect = !HasNet;
				else 
					clip.HeroObject.StunEffect = false;
			}

		}

		/// <summary>
		/// Works like Stun: change-only, with the overlay hidden under a net.
		/// </summary>
		public void Sleep(bool val)
		{
			if (isSleeping != val)
			{
				isSleeping = val;
				
				if (isSleeping)
					clip.HeroObject.SleepEffect = !HasNet;
				else 
					clip.HeroObject.SleepEffect = false;
			}
		}

		/// <summary>
		/// Counts encasing states as stunned, unlike isStunned.
		/// </summary>
		public bool stunned { get { return isStunned || isCocon || isGraved || isBeton; } }

		public void Beton(bool val) { isBeton = val; }

		/// <summary>
		/// Works like Stun for the paralysis overlay.
		/// </summary>
		public void Paralyze(bool val)
		{
			if (isParalyzed != val)
			{
				isParalyzed = val;

				if (isParalyzed)
					clip.HeroObject.ParalyzeEffect = !HasNet;
				else
					clip.HeroObject.ParalyzeEffect = false;
			}
		}

		public bool isRestyled { get; private set; }
		/// <summary>
		/// Assumes the hero object is a Human; the tint uses alpha 0.7 on all four override slots.
		/// </summary>
		public void Restyle(bool val)
		{
			if (isRestyled != val)
			{
				isRestyled = val;
				if (val)
				{
					var color = new Animations.Color32(PINK).ToUnityColor(0.7f);
					(this.clip.HeroObject as Animations.Human).OverrideColors(color, color, color, color);
				}
				else
					(clip.HeroObject as Animations.Human).ResetOverridenColors();
			}
		}

		/// <summary>
		/// Poison, dirt and ghost all share one color transform; each change fades over half a
		/// second.
		/// </summary>
		public void Poison(bool val)
		{
			if (isPoisoned != val)
			{
				isPoisoned = val;
				ApplyColorEffect(false);
			}
		}
		public bool isPoisoned { get; private set; }

		public void Ditry(bool val)
		{
			if (isDirty != val)
			{
				isDirty = val;
				ApplyColorEffect(false);
			}
		}
		public bool isDirty { get; private set; }

		public void Ghost(bool val)
		{
			if (isGhost != val)
			{
				isGhost = val;
				ApplyColorEffect(false);
			}
		}
		public bool isGhost { get; private set; }

		public bool isPump { get; private set; }

		const uint PINK = 0xF6C8F6;

		/// <summary>
		/// Swaps the misc equipment slot for the "t_pump" item, or back, then rebuilds the clip's
		/// equipment.
		/// </summary>
		public void Pump(bool val)
		{
			if (isPump != val)
			{
				isPump = val;
				if (val)
					clip.setOverloadEquip(UnitData.EquipClass.misc, "t_pump");
				else
					clip.resetOverloadEquip();

				updateEquip();
			}
		}

		private void updateEquip()
		{
			clip.updateUnitData();
		}

		/// <summary>
		/// Poison beats dirt, which beats ghost, for the tint, and ghost always halves the alpha;
		/// e.g. a poisoned ghost gets scale (0,1,0,0.5), and with no flag the void transform
		/// applies.
		/// </summary>
		private void ApplyColorEffect(bool force)
		{
			ColorTransform ct = ColorTransform.VoidTransform;

			float a = isGhost ? 0.5f : 1f;

			if (isPoisoned)
				ct.Scale = new UnityEngine.Color(0, 1, 0, a);
			else if (isDirty)
				ct.Scale = new UnityEngine.Color(0.5f, 0, 1, a);
			else if (isGhost)
				ct.Scale = new UnityEngine.Color(1, 1, 1, a);

			// force gives a duration of 0 (immediate); otherwise the change fades over 0.5.
			clip.HeroObject.ApplyColorEffect(ct, force ? 0 : 0.5f);
		}

		public void Freeze(bool value)
		{
			isFreezed = value;
			this.HeroObject.FreezeEffect = value;
		}

		/// <summary>
		/// Unlike currentAnimation, this uses the action's requested type (before any RUN_BIG
		/// swap), and CurIdleAnim when idle, with that method's side effects.
		/// </summary>
		public GameEnum.eAnims GetCurAnimationID()
		{
			if( _currentAction != null )
				return _currentAction.animType;
			return CurIdleAnim();
		}

		public UnitAction CurAction { get { return _currentAction; } }

		//private field update current frame to unit animation frame
		private void updateAnimFrame()
		{
			// Progress comes from one of three sources: an unbuilt hero object ends the action at
			// once, a timed action uses wall-clock time, and other actions follow clip playback.
			bool actionCompleted = false;

			if (_currentAction != null)
			{
				actionCompleted = _currentAction.completed;
				if (!actionCompleted)
				{
					double actionProgress = clip.HeroObject.ActionProgress;
					int curFrame = clip.HeroObject.CurFrame;
					if (!clip.HeroObject.IsConstructed)
					{
						Log.w("Hero object is not constructed");
						actionCompleted = true;
						actionProgress = 1;
					}
					else if (_currentAction.timeSeconds > 0)
					{
						// Elapsed time is clamped to the duration, e.g. timeSeconds 0.5 and 0.7 s
						// elapsed gives progress 1 and completes the action.
						long dticks = System.DateTime.Now.Ticks - _currentAction.startTime;
						TimeSpan ts = new TimeSpan(dticks);
						double actionTime = ts.TotalSeconds;
						if (actionTime >= _currentAction.timeSeconds)
						{
							actionTime = _currentAction.timeSeconds;
							actionCompleted = true;
						}
						actionProgress = actionTime / _currentAction.timeSeconds;
					}
					else
					{
						// The clip is paused at the end so it holds its last frame; Quant resumes
						// it later if idle.
						actionCompleted = (clip.HeroObject.ActionProgress > 0.99999f);
						if (actionCompleted)
							clip.HeroObject.PauseAnimation();
					}

					// The action receives the frame and progress on each tick until it completes.
					_currentAction.Update(curFrame, actionProgress);
				}

				if (actionCompleted)	// animation complete (not current action) - take next action (from cur command or __waitNext__)
				{
					// completedWas tells whether completion was already handled on an earlier
					// tick, so a held action switches to the idle pose only once.
					var completedWas = _currentAction.completed;

					_currentAction.completed = true;
					BattleCommand curCommand = null;
					// here command finished

					if (!_currentAction.hasWaiters())
					{
						// With waiters absent, a queued action comes first: the current one ends
						// and the queue head starts and is removed.
						if (_actions.Count > 0)
						{
							_currentAction.onEnd();
							startAction(_actions.ElementAt(0));
							_actions.RemoveAt(0);
							return;
						}
						// The command owning the finished action decides whether the action may be
						// released.
						curCommand = _currentAction.command;

						if (curCommand != null)
						{
							// When the command has no more actions but other units are still
							// awaited, the action stays current so the command does not end early.
							if (curCommand.hasActions() || !_hasWaitUnits())
							{
								curCommand.curAction = null;
								_currentAction.onEnd();
								_currentAction = null;
							}

						}
						else
						{
							_currentAction.onEnd();
							_currentAction = null;
						}
					}

					// Released: the unit reports completion unless its command still has actions
					// to send.
					if (_currentAction == null)
					{
						// dispatch event Unit completed animation
						if (curCommand == null || !curCommand.hasActions())
							dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__ALL_ACTIONS_COMPLETED));
						return;
					}

					// anim actions complete but command or unit has more actions
					if (!completedWas)
						Animate(CurIdleAnim());
				}
				
			}
			
		}

		#endregion


		/// <summary>
		/// Runs only while attached to an arena; geometry is rebuilt when flagged by init or the
		/// last draw, then the hero object updates.
		/// </summary>
		public void GoToNextAnimFrame()
		{
			if (_battleArena != null)
			{
				if (mNeedToPrepareGeometry)
				{
					clip.HeroObject.PrepareGeometry(this._battleArena.ArenaTransform);
					mNeedToPrepareGeometry = false;
				}
				clip.HeroObject.Update();
			}
		}

		/// <summary>
		/// Rebuilds geometry at once, leaving the flag as it is.
		/// </summary>
		public void ForcedPrepareGeometry()
		{
			if (_battleArena != null)
			{
				clip.HeroObject.PrepareGeometry(this._battleArena.ArenaTransform);
			}
		}


		/// <summary>
		/// Logical position = raw position minus anchor, e.g. anchor (100,0) and raw (130,20) give
		/// CurPos (30,20).
		/// </summary>
		public Geom2d.Vector CurPos
		{
			get { return clip.HeroObject.Position - _anchorPoint; }
			set
			{ 
				clip.HeroObject.X = value.x + _anchorPoint.x;
				clip.HeroObject.Y = value.y + _anchorPoint.y;
			}
		}

		public void SetCurPos(float x, float y)
		{
			clip.HeroObject.X = x + _anchorPoint.x;
			clip.HeroObject.Y = y + _anchorPoint.y;
		}

		public void Shift(float dx)
		{
			Shift(dx, 0);
		}

		/// <summary>
		/// Moves the raw position and leaves the anchor alone, so CurPos moves by the same amount.
		/// </summary>
		public void Shift(float dx, float dy)
		{
			clip.HeroObject.X += dx;
			clip.HeroObject.Y += dy;
		}

		/// <summary>
		/// Set by init and draw and cleared by GoToNextAnimFrame.
		/// </summary>
		bool mNeedToPrepareGeometry = true;

		public void UpdateCurPos()
		{
		}

		public Geom2d.Vector getStartPos()
		{
			return _anchorPoint;
		}

		/// <summary>
		/// Moving the anchor also moves the object by the same difference, so CurPos stays put;
		/// e.g. anchor (0,0) to (10,5) shifts the object by (10,5).
		/// </summary>
		private void setStartPos(Geom2d.Vector pos)
		{
			Geom2d.Vector diff = pos - _anchorPoint;
			_anchorPoint = pos;
			Shift(diff.x, diff.y);
		}

		private BattleWeapon curWeapon = null;
		public BattleWeapon CurWeapon { get { return curWeapon; } set { curWeapon = value; } }

		public List<int> getItemEffects() { return this.itemEffects; }

		public void applyItemEffects(BattleCommand cmd, List<int> ids)
		{
			itemEffects = ids;
			dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__ITEM_EFFECTS_APPLIED, cmd, ids, cmd.fastView));
		}

		/// <summary>
		/// Returns 0 when the unit holds nothing, matching the "hands" id in takeWeapon.
		/// </summary>
		public int getCurWeaponId()
		{
			return curWeapon != null ? curWeapon.wpnData.protoId : 0;
		}

		/// <summary>
		/// Looks up weapons and pets alike; a missing id logs an error and gives null.
		/// </summary>
		public BattleItem getWeapon(int weapoProtoId)
		{
			BattleItem weapon = null;
			if (!weaponMap.TryGetValue(weapoProtoId, out weapon))
				Log.e(string.Format("Unit({0}) weapon or pet ({1}) not found", Id, weapoProtoId));
			return weapon;
		}

		// 0 - hands
		public bool takeWeapon(int weapoProtoId, bool fastView = false)
		{
			// Id 0 skips the lookup, so asking for bare hands logs no error.
			BattleItem weapon = null;
			ItemProto proto = null;
			if (weapoProtoId != 0)
			{
				weapon = getWeapon(weapoProtoId);
				proto = GameData.getItemProto(weapoProtoId);
			}

			// Pets, unknown ids and 0 all fall through to bare hands.
			if (weapon != null && weapon.type == GameEnum.eItems.ITEM_WEAPON)
			{
				BattleWeapon wpn = weapon as BattleWeapon;
				// Native weapons are equipped without being marked used or announced.
				if (!wpn.isNative)
				{
					wpn.isUsed = true;
					var cmd = _currentAction != null ? _currentAction.command : null;
					dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__WEAPON_CHANGED, cmd, wpn, fastView));
				}

				// The visible weapon changes only for Human hero objects with a known item proto.
				if (proto != null)
				{
					var human = clip.HeroObject as Animations.Human;
					if (human != null)
						human.Weapon = proto.resId;
				}
				curWeapon = wpn;
				return true;
			}

			// The bare-hands path sends a WEAPON_CHANGED event with no command and no item, clears
			// the drawn weapon and returns false.
			dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__WEAPON_CHANGED, null, null, fastView));
			var h = clip.HeroObject as Animations.Human;
			if (h != null)
				h.Weapon = string.Empty;
			curWeapon = null;
			return false;
		}

		/// <summary>
		/// Succeeds only for an id that maps to a pet item; that item is then linked to the
		/// summoned unit.
		/// </summary>
		public bool takePet(int petProtoId, BattleUnit pet, bool fastView)
		{
			var weapon = getWeapon(petProtoId);
			if (weapon != null && weapon.type == GameEnum.eItems.ITEM_PET)
			{
				var petItem = weapon as BattlePet;
				petItem.isSummoned = true;
				petItem.pet = pet;

				var cmd = _currentAction != null ? _currentAction.command : null;
				dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__WEAPON_CHANGED, cmd, weapon, fastView));
				return true;
			}
			return false;
		}

		/// <summary>
		/// The camera is not used; each draw sets the flag so the next GoToNextAnimFrame rebuilds
		/// geometry.
		/// </summary>
		public void draw(Camera camera)
		{
			if (clip != null)
			{
				clip.HeroObject.Draw(null);
				mNeedToPrepareGeometry = true;
			}
		}

		public Animations.Hero HeroObject { get { return clip.HeroObject; } }

		public override string ToString()
		{
			return getLogString(false);
		}

		public string getLogString(bool needPos)
		{
			// Gives e.g. "[R name #5 x = 120]"; any teamId other than left, including the -1
			// default, prints "R".
			return "[" + (teamId == TEAM_ID_LEFT ? "L" : "R") + " " + name + " #" + Id + (needPos ? " x = " + clip.HeroObject.X : string.Empty) + "]";
		}

		internal void startCast()
		{
			dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__START_CAST));
		}

		public void setBattleArena(Gui.BattleArenaForm arena)
		{
			_battleArena = arena;
			// The hero object is shown only while an arena is attached.
			HeroObject.Visible = arena != null;
		}


		/// <summary>
		/// Linear search returning the first buff with the id, or null.
		/// </summary>
		public BattleSerializer.BuffSerializer findBuff(int id)
		{
			foreach (var buff in buffs)
				if (buff.buffId == id)
					return buff;
			return null;
		}

		/// <summary>
		/// Sends only an event for a known buff; no turn count is stored here.
		/// </summary>
		public void extendBuff(int buffId, int turns, BattleCommand cmd)
		{
			var buff = findBuff(buffId);
			if (buff != null)
			{
				dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__BUFF_EXTENDED, cmd, buff, cmd.fastView));
			}
		}

		// CALL WHEN ADD BUFF!!!
		public void addBuff(BattleSerializer.BuffSerializer buff, BattleCommand cmd)
		{
			// A null buff is ignored with no event.
			if (buff != null)
			{
				buffs.Add(buff);
				dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__BUFF_ADDED, cmd, buff, cmd.fastView));

				// Effects are counted only when the ability proto is known; effectCount holds the
				// count before this buff.
				var abil = GameData.abilityProto(buff.abilityId);
				if (abil != null)
				{
					int effectCount = 0;
					if (buffEffects.TryGetValue(abil.shortName, out effectCount))
						buffEffects[abil.shortName] =  effectCount + 1;
					else
						buffEffects.Add(abil.shortName, 1);

					// The effect turns on only for the first buff of a name, e.g. a second
					// "poison" moves the count from 1 to 2 and calls nothing.
					if (effectCount == 0)
						_addBuffEffect(buff, abil);
				}
			}
		}

		/// <summary>
		/// Removes the first match; returning at once keeps the loop from going on after the list
		/// has changed.
		/// </summary>
		private BattleSerializer.BuffSerializer _delBuff(int id)
		{
			foreach (var buff in buffs)
				if (buff.buffId == id)
				{
					buffs.Remove(buff);
					return buff;
				}
			return null;
		}

		/// <summary>
		/// Returns the buff only when it is the last one counted for its ability, so removing it
		/// would clear the effect; otherwise null.
		/// </summary>
		public BattleSerializer.BuffSerializer canRemoveBuff(int id)
		{
			var buff = findBuff(id);
			if (buff != null)
			{
				var abil = GameData.abilityProto(buff.abilityId);
				if (abil != null)
				{
					int effectCount = 0;
					if (buffEffects.TryGetValue(abil.shortName, out effectCount) && effectCount == 1)
						return buff;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns true only when the removal cleared the ability's visual effect.
		/// </summary>
		public bool removeBuff(int id, BattleCommand cmd)
		{
			// An unknown id returns false with no event.
			var buff = _delBuff(id);
			if (buff == null)
				return false;

			dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__BUFF_REMOVED, cmd, buff, cmd.fastView));

			// remove effects
			var abil = GameData.abilityProto(buff.abilityId);
			// Without a known proto the buff is still removed and announced, but no effect
			// changes.
			if (abil == null)
				return false;

			int effectCount = 0;
			// The count never drops below zero; a name never counted keeps effectCount at 0.
			if (buffEffects.TryGetValue(abil.shortName, out effectCount) && effectCount > 0)
			{
				effectCount--;
				buffEffects[abil.shortName] = effectCount;
			}

			// A count of zero, reached now or never raised, turns the effect off; e.g. two poisons
			// need two removals.
			if (effectCount == 0)
			{
				_removeBuffEffect(buff, abil);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Changes are applied only when the buff is known; otherwise nothing happens.
		/// </summary>
		public void applyBuff(int buffId, BattleSerializer.ChangesSerializer change, BattleCommand cmd)
		{
			var buff = findBuff(buffId);
			if (buff != null)
			{
				applyChanges(change, cmd.fastView);
				dispatchEvent(new BattleUnitEvent(GameEvent.BATTLE__UNIT__BUFF_UPDATED, cmd, buff, cmd.fastView));
			}
		}

		/// <summary>
		/// True only for a name with a nonzero count.
		/// </summary>
		public bool hasBuffEffect(string abilityName)
		{
			return (buffEffects.ContainsKey(abilityName) && buffEffects[abilityName] != 0);
		}

		/// <summary>
		/// Called after this buff's count has been lowered, so grouped effects are worked out again
		/// from the remaining counts.
		/// </summary>
		private void _removeBuffEffect(BattleSerializer.BuffSerializer buff, Logic.AbilityProto abil)
		{
			switch (abil.shortName)
			{
			case "pet_poison":
			case "poison":
			case "poisonspit":
				// E.g. with both "poison" and "poisonspit" active, removing "poison" leaves
				// "poisonspit" counted, so Poison(true) keeps the tint.
				bool poison = hasBuffEffect("pet_poison") || hasBuffEffect("poisonspit") || hasBuffEffect("poison");
				Poison(poison);
				break;
			case "dukeGhost":
				Ghost(false);
				break;
			case "robcNano":
			case "oilDirty":
				bool dirty = hasBuffEffect("robcNano") || hasBuffEffect("oilDirty");
				Ditry(dirty);
				break;

			case "sleep":
			case "hypnowave":
				// Sleep stays on while either sleep ability is still counted.
				bool sleep = hasBuffEffect("sleep") || hasBuffEffect("hypnowave");
				Sleep(sleep);
				break;

			case "paralysis":
				Paralyze(false);
				break;
			case "restyle":
				Restyle(false);
				break;
			case "pump":
				Pump(false);
				break;

			case "housewife":
			case "stun":
			case "football":
				bool stun = hasBuffEffect("housewife") || hasBuffEffect("stun") || hasBuffEffect("football");
				Stun(stun);
				break;

			// Clears both the net and the stun.
			case "huntsman":
				Net(false);
				Stun(false);
				break;
			case "cocoon":
				Cocoon(false);
				break;
			case "grave":
				Grave(false);
				break;
			case "beton":
				Beton(false);
				break;
			case "freezing":
				Freeze(false);
				break;
			}
		}

		/// <summary>
		/// Runs only for the first buff of each ability name; names not listed here change nothing.
		/// </summary>
		private void _addBuffEffect(BattleSerializer.BuffSerializer buff, Logic.AbilityProto abil)
		{
			switch (abil.shortName)
			{
			case "poisonspit":
			case "poison":
			case "pet_poison":
				Poison(true);
				break;

			// Plays a one-off effect animation without setting a state flag.
			case "dukeHeal":
				showEffect("effect_dracula_heal", true, null);
				break;

			case "dukeGhost":
				Ghost(true);
				break;

			case "robcNano":
			case "oilDirty":
				Ditry(true);
				break;

			case "sleep":
			case "hypnowave":
				Sleep(true);
				break;
			case "paralysis":
				Paralyze(true);
				break;
			case "restyle":
				Restyle(true);
				break;
			case "pump":
				Pump(true);
				break;

			case "housewife":
			case "stun":
			case "football":
				Stun(true);
				break;

			case "cocoon":
				Cocoon(true);
				break;
			case "grave":
				Grave(true);
				break;
			case "beton":
				Beton(true);
				break;
			}
		}

		/// <summary>
		/// Starts the named effect on the hero object, passes calibrate as a parameter and returns
		/// its dispatcher.
		/// </summary>
		public IEventDispatcher showEffect(string effectName, bool calibrate, System.Action onAct)
		{
			return clip.HeroObject.StartEffect(effectName, false, onAct, Logic.IDataParams.Create.Add("calibrate", calibrate));
		}
	}
}
