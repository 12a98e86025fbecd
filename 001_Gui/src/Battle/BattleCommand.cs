/*
 * Turns a numeric battle command type and its serialized data into a BattleCommand object, which
 * then collects unit animation actions. createCommand looks the type up in a static table of
 * command classes and creates an instance by reflection. The table is filled once by the static
 * constructor. Type 100 with ability data is handled differently: createAbilityCmd picks a
 * concrete class from the ability prototype's short name and use flags. A command goes through
 * init, which numbers it, then gets its actions added and later apply and done called, and finally
 * clear, which releases its actions and drops its references. BuffInf is a small counter of the
 * turns a buff has left.
 */
using System;
using System.Collections.Generic;

using Common;

using Dict = System.Collections.Generic.Dictionary<string, object>;

namespace Battle
{
	/// <summary>
	/// Base class for battle commands. Type codes with no registered class are still created as
	/// plain BattleCommand instances, so this class must work on its own with no overrides.
	/// </summary>
	public class BattleCommand
	{
		public const double MOVE_SPEED = 1.0;
		/// <summary>
		/// These repeat the serializer's codes, so code working with commands can compare
		/// commandType without going through the serializer helper.
		/// </summary>
		public const int ABILITY = BattleSerializer.SerializeHelper.CMD_ABILITY;
		public const int HIT = BattleSerializer.SerializeHelper.CMD_HIT;

		/// <summary>
		/// Maps command type codes to command classes. Only _registerCommands writes it and only
		/// getCommandClass reads it.
		/// </summary>
		private static Dictionary<int, Type> _commandClasses;
		/// <summary>
		/// Shared counter from which init hands out instanceNum values. It only grows until
		/// clearInstanceNum resets it to zero.
		/// </summary>
		private static int _instanceNum = 0;

		/// <summary>
		/// Stays -1 until init runs, then holds the counter value taken at that moment; three fresh
		/// commands initialised in a row after a reset get 0, 1 and 2.
		/// </summary>
		public int instanceNum = -1;
		public BattleController battle { get; private set; }

		public BattleUnit owner;
		public BattleUnit target;
		public int commandType;
		public BattleSerializer.CommandSerializer cmdData;	// serialized command data
		public UnitAction curAction;
		public List<UnitAction> actions = new List<UnitAction>();
		public bool fastView;
		public bool applied = false;

		/// <summary>
		/// Only stores its arguments; numbering and fastView are set later by init. The reflection
		/// factory calls exactly this five-argument signature.
		/// </summary>
		public BattleCommand(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
		{
			this.battle = battle;

			this.owner = owner;
			this.commandType = type;
			this.target = target;
			this.cmdData = cmdData;
		}

		// the list of possible constructor's param types
		public static Type[] constructorParams = new Type[] { typeof (BattleController), typeof (int), typeof (BattleUnit), typeof (BattleUnit), typeof (BattleSerializer.CommandSerializer) };

		/// <summary>
		/// Runs once before the type is first used, so the table is ready for any static call such
		/// as createCommand or getCommandClass.
		/// </summary>
		static BattleCommand()
		{
			_registerCommands();
		}

		// add new command listed by acception: cmd type => command class
		private static void _registerCommands()
		{
			// The guard makes a second call a no-op instead of rebuilding the table.
			if (_commandClasses != null) return;

			_commandClasses = new Dictionary<int, Type>();

			// Dictionary.Add throws on a duplicate key, and since this runs inside the static
			// constructor, a repeated code would make the whole BattleCommand type unusable, so
			// each new code must be unique.
			_commandClasses.Add(6, typeof (MoveBackCmd));
			_commandClasses.Add(3, typeof (HitCmd));
			_commandClasses.Add(4, typeof (ThrowCmd));
			_commandClasses.Add(7, typeof (TrashCmd));
			_commandClasses.Add(8, typeof (TakeWeaponCmd));
			_commandClasses.Add(9, typeof (SummonPetCmd));
			_commandClasses.Add(2, typeof (WinCmd));
			_commandClasses.Add(10, typeof (DeadCmd));
			_commandClasses.Add(13, typeof (AbilityCmd));
			_commandClasses.Add(14, typeof (AnimateCmd));
			_commandClasses.Add(15, typeof (HitBackMarkerCmd));
			_commandClasses.Add(16, typeof (ChangesCmd));
			_commandClasses.Add(17, typeof (ManaRestoreCmd));
			_commandClasses.Add(18, typeof (EnterArenaCmd));
			_commandClasses.Add(19, typeof (LeaveArenaCmd));
			_commandClasses.Add(20, typeof (AllChangesCmd));
			_commandClasses.Add(21, typeof (BuffsCmd));
			_commandClasses.Add(22, typeof (BuffsRemovedCmd));
			_commandClasses.Add(23, typeof (BuffsAppliedCmd));
			_commandClasses.Add(24, typeof (NetOffCmd));
			_commandClasses.Add(25, typeof (AddTurnCmd));
			_commandClasses.Add(26, typeof (BuffsExtendCmd));
			_commandClasses.Add(27, typeof (ItemEffectsCmd));

			// setup native abilities
			_commandClasses.Add(31, typeof (FastKickCmd));
			_commandClasses.Add(32, typeof (DragonFlyCmd));
			_commandClasses.Add(33, typeof (UppercutCmd));
			_commandClasses.Add(35, typeof (DisarmCmd));
			_commandClasses.Add(36, typeof (SabotageCmd));
			_commandClasses.Add(37, typeof (HealCmd));
			_commandClasses.Add(38, typeof (ReanimationCmd));
			_commandClasses.Add(39, typeof (PetKillerCmd));
			_commandClasses.Add(40, typeof (VampirismCmd));
			_commandClasses.Add(42, typeof (HuntsmanCmd));
			_commandClasses.Add(58, typeof (ResurrectCmd));
			_commandClasses.Add(43, typeof (RoboticsCmd));
			_commandClasses.Add(44, typeof (PetPoisonCmd));
			_commandClasses.Add(45, typeof (RestlerCmd));
			_commandClasses.Add(46, typeof (HouseKeeperCmd));
			_commandClasses.Add(48, typeof (DesperadoCmd));
			_commandClasses.Add(49, typeof (RestyleCmd));
			_commandClasses.Add(50, typeof (LightingCmd));
			_commandClasses.Add(51, typeof (CurseCmd));
			_commandClasses.Add(52, typeof (DirtCmd));
			_commandClasses.Add(53, typeof (StarFallCmd));
			_commandClasses.Add(54, typeof (HardRockCmd));
			_commandClasses.Add(55, typeof (HellRiderCmd));
			_commandClasses.Add(56, typeof (BossCallCmd));
			_commandClasses.Add(57, typeof (AirStrikeCmd));
			_commandClasses.Add(59, typeof (AlienJaws));
		
			// setup custom abilities
			for (int i = 31; i <= 100; ++i)
			{
				// Fills every code from 31 to 100 that has no dedicated class with AbilityCmd, so
				// codes such as 34, 41, 47 and 60 through 100 map to AbilityCmd; this loop must
				// run after the explicit entries, or adding those entries would throw on keys it
				// had already added.
				if (!_commandClasses.ContainsKey(i))
					_commandClasses.Add(i, typeof (AbilityCmd));
			}
		}

		/// <summary>
		/// Returns null for a code not in the table, for example 1, 5 or anything above 100, or
		/// when the table does not exist.
		/// </summary>
		public static Type getCommandClass(int type)
		{
			Type commandClass = null;
			if (_commandClasses != null)
				_commandClasses.TryGetValue(type, out commandClass);

			return commandClass;
		}

		// create command "by type"
		public static BattleCommand createCommand(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
		{
			BattleCommand command = null;

			// Type 100 carrying AbilitySerializer data bypasses the table and can yield null when
			// createAbilityCmd does; type 100 with any other data goes to the table, where the
			// loop registered AbilityCmd.
			if (type == 100 && cmdData is BattleSerializer.AbilitySerializer)
			{
				command = createAbilityCmd(battle, (BattleSerializer.AbilitySerializer)cmdData, owner, target);
			}
			else
			{
				// An unknown code still yields a command, just a base BattleCommand with no
				// specialised behaviour.
				Type commandClass = getCommandClass(type);
				if (commandClass == null)
					commandClass = typeof (BattleCommand);

				command = _createCommandClass(commandClass, battle, type, owner, target, cmdData);
			}

			return command;
		}

		// create ability command, either simple/weapon/native/pet ability
		public static AbilityCmd createAbilityCmd(BattleController battle, BattleSerializer.AbilitySerializer cmdData, BattleUnit owner, BattleUnit target)
		{
			// Null data or an ability id of 0 gives null, which createCommand passes on unchanged.
			if (cmdData == null || cmdData.abilityId == 0)
				return null;

			Logic.AbilityProto proto = Logic.GameData.abilityProto(cmdData.abilityId);
			if (proto != null)
			{
				// The short-name cases come first and take precedence over the use flags. After
				// them weapon use is tested before pet use, and pet use before native use, so a
				// prototype reporting several uses gets the first matching factory. A missing
				// prototype, or one matching none of these, falls through to a plain AbilityCmd
				// with type 100.
				switch (proto.shortName)
				{
				// custom pumpkin
				case "pump":
						return new StunPumpkin(battle, owner, target, cmdData);
				case "light_power":
						return new LightPower(battle, owner, target, cmdData);
				case "firePower":
					return new FirePower(battle, owner, target, cmdData);
				}

				// check if it's weapon
				if (proto.isWeaponUse())
					return _createWeaponAbility(proto, battle, owner, target, cmdData);

				// check if it's pet
				if (proto.isPetUse())
					return _createPetAbility(proto, battle, owner, target, cmdData);

				// check if it's native
				if (proto.isNativeUse())
					return _createNativeAbility(proto, battle, owner, target, cmdData);
			}

			// fallback: just create simple ability cmd
			return new AbilityCmd(battle, 100, owner, target, cmdData);
		}
		
		// create command instance of given command class
		private static BattleCommand _createCommandClass(Type commandClass, BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
		{
			if (commandClass == null)
				return null;

			// check if command class is subclass of the BattleCommand
			if (!typeof (BattleCommand).IsAssignableFrom(commandClass))
			{
				// Rejects any type not derived from BattleCommand, logging its name and returning
				// null rather than throwing.
				Log.e("Trying to create incorrect battle command type {0}", commandClass.Name);
				return null;
			}

			// now create instance
			BattleCommand command = (BattleCommand)System.Activator.CreateInstance(commandClass, new object[] { battle, type, owner, target, cmdData });
			if (command == null)
			{
				Log.e("Battle command type {0} not instantiated", commandClass.Name);
				return null;
			}

			return command;
		}

		// create native ability command
		private static AbilityCmd _createNativeAbility(Logic.AbilityProto proto, BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
		{
			// Native short names without a dedicated class become a plain AbilityCmd with type
			// 100, not a native-specific class.
			switch (proto.shortName)
			{
			case "beton":
				return new BankerBetonCmd(battle, owner, target, cmdData);
			case "cloud":
				return new BankerCloudCmd(battle, owner, target, cmdData);
			case "moneysmell":
				return new BankerMoneySmellCmd(battle, owner, target, cmdData);
			case "npcSndwave":
				return new RobotMegasound(battle, owner, target, cmdData);
			case "npcShock":
				return new RobotShock(battle, owner, target, cmdData);
			case "npcRepair":
				return new RobotRepair(battle, owner, target, cmdData);
			case "hellPump":
				return new JackHellPump(battle, owner, target, cmdData);
			case "nighmare":
				return new JackNightmare(battle, owner, target, cmdData);
			case "deathBr":
				return new JackDeathBreath(battle, owner, target, cmdData);
			default:
				return new AbilityCmd(battle, 100, owner, target, cmdData);
			}
		}

		// create pet ability command
		private static PetAbilityCmd _createPetAbility(Logic.AbilityProto proto, BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
		{
			// Unknown pet short names fall back to a plain PetAbilityCmd.
			switch (proto.shortName)
			{
			case "healing":
				return new PouringHeal(battle, owner, target, cmdData);
			case "inspire":
				return new PouringInspire(battle, owner, target, cmdData);
			case "hell_ram":
				return new HellRam(battle, owner, target, cmdData);
			case "jump":
				return new WolfJump(battle, owner, target, cmdData);
			case "scream":
				return new ZombieScream(battle, owner, target, cmdData);
			case "chainsaw":
				return new ZombieChainsaw(battle, owner, target, cmdData);
			case "zblast":
				return new ZombieBlast(battle, owner, target, cmdData);
			case "poisonspit":
				return new SpiderPoison(battle, owner, target, cmdData);
			case "cocoon":
				return new SpiderCocoon(battle, owner, target, cmdData);
			case "crop":
				return new DeathCrop(battle, owner, target, cmdData);
			case "bickering":
				return new PitbullBickering(battle, owner, target, cmdData);
			case "ape_foots":
				return new ApeFootHit(battle, owner, target, cmdData);
			case "ultrasound":
				return new CatUltrasound(battle, owner, target, cmdData);
			case "hypnowave":
				return new CatHypnoWaves(battle, owner, target, cmdData);

			// girl robot
			case "death_ray":
				return new RoboGirlDeathRay(battle, owner, target, cmdData);

			// oRiver
			case "megasound":
				return new DJMegaSound(battle, owner, target, cmdData);
			case "shock":
				return new DJElectroShock(battle, owner, target, cmdData);
			case "repair":
				return new PetRobotRepair(battle, owner, target, cmdData);

			// dracula
			case "vampir":
				return new DraculaVamp(battle, owner, target, cmdData);
			case "grave":
				return new DraculaGrave(battle, owner, target, cmdData);
			case "oilHeal":
				return new OilHeal(battle, owner, target, cmdData);
			case "oilArmor":
				return new OilArmor(battle, owner, target, cmdData);
			case "oilDirty":
				// OilDirty serves two short names, told apart only by the string passed first;
				// RoboGirlDeathRay is likewise shared by "death_ray" and "rgirl_ray".
				return new OilDirty("attack2", battle, owner, target, cmdData);
			case "robcNano":
				return new OilDirty("attack1", battle, owner, target, cmdData);
				
			case "dukeGhost":
				return new DraculaGhost(battle, owner, target, cmdData);
			case "dukeHeal":
				return new DraculaHeal(battle, owner, target, cmdData);
			case "regen":
				return new AlienHeal(battle, owner, target, cmdData);
			case "acid_bomb":
				return new AlienAcidBomb(battle, owner, target, cmdData);
			case "infestation":
				return new AlienInfection(battle, owner, target, cmdData);
			case "rgirl_inspiration":
				return new RoboGirlInspiration(battle, owner, target, cmdData);
			case "rgirl_ray":
				return new RoboGirlDeathRay(battle, owner, target, cmdData);
			case "rgirl_disarm":
				return new RoboGirlDisarm(battle, owner, target, cmdData);
			case "rgirl_armor":
				return new RoboGirlShield(battle, owner, target, cmdData);

			default:
				return new PetAbilityCmd(battle, owner, target, cmdData);
			}
		}

		// create weapon ability command
		private static WeaponAbilityCmd _createWeaponAbility(Logic.AbilityProto proto, BattleController battle, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
		{
			switch (proto.shortName)
			{
			case "pee":
				return new PitbullPee(battle, owner, target, cmdData);
			case "burning":
				return new BurningCmd(battle, owner, target, cmdData);
			case "curse":
				return new WpnCurse(battle, owner, target, cmdData);
			case "stun":
				return new WpnStun(battle, owner, target, cmdData);
			case "weakness":
				return new WpnWeakness(battle, owner, target, cmdData);
			case "paralysis":
				return new WpnParalysis(battle, owner, target, cmdData);
			case "poison":
				return new WpnPoison(battle, owner, target, cmdData);
			case "sleep":
				return new WpnSleep(battle, owner, target, cmdData);
			case "bleeding":
				return new WpnBleeding(battle, owner, target, cmdData);
			case "freezing":
				return new WpnFreezing(battle, owner, target, cmdData);
			case "stradi":
				return new WpnApplyChanges(battle, owner, target, cmdData);
			case "surprise":
				return new WpnSurprize(battle, owner, target, cmdData);
			case "dark_power":
				return new DarkPower(battle, owner, target, cmdData);
			// "dark_power" and "drain" build the same DarkPower class.
			case "drain":
				return new DarkPower(battle, owner, target, cmdData);
			default:
				return new WpnApplyChanges(battle, owner, target, cmdData);//создать комманду просто применятель			
			}
		}

		/// <summary>
		/// Resets numbering so the next init call assigns 0. Commands already numbered keep their
		/// values, so numbers can repeat across a reset.
		/// </summary>
		public static void clearInstanceNum()
		{
			_instanceNum = 0;
		}

		/// <summary>
		/// Clears curAction first, then each queued action, then drops all references. Afterwards
		/// battle is null, so methods that use it, such as createPopupEffect, cannot run on this
		/// command.
		/// </summary>
		public void clear()
		{
			if (curAction != null)
			{
				curAction.clear();
				curAction = null;
			}

			foreach (var action in actions)
				action.clear();
			actions.Clear();

			owner = null;
			target = null;
			cmdData = null;
			battle = null;
		}

		public override string ToString()
		{
			return String.Format("Cmd#{4} = {0}({1}), owner = {2}, target = {3}", BattleSerializer.SerializeHelper.commandToString(commandType), commandType, owner, target, instanceNum);
		}

		/// <summary>
		/// Return true if command has been got animation actions applied
		/// </summary>
		public bool hasActions()
		{
			// True once at least one addUnitAction call succeeded and clear has not since emptied
			// the list.
			return actions != null && actions.Count > 0;
		}

		/// <summary>
		/// Do actions other than animations - e.g. heal target
		/// </summary>
		public virtual void apply()
		{
			// In the shown code applied becomes true only here, so an override that skips the base
			// call leaves it false.
			applied = true;
		}

		/// <summary>
		/// Command done, do something in command before another command start
		/// </summary>
		public virtual void done()
		{
		}
		
		/// <summary>
		/// Shorthand for a normal, non-fast initialisation.
		/// </summary>
		public bool init()
		{
			return init(false);
		}
		/// <summary>
		/// Init command class
		/// </summary>
		/// <returns>False if command initialization failed (e.g. animation actions not prepared)</returns>
		public virtual bool init(bool fastView)
		{
			// The check keeps the first number if init is called again, so re-initialising does
			// not use up a new counter value.
			if (instanceNum == -1)
				instanceNum = _instanceNum++;

			this.fastView = fastView;

			return true;
		}

		/// <summary>
		/// Add Command animation to execute, use owner's unit 
		/// </summary>
		public UnitAction addAction(Logic.GameEnum.eAnims animType)
		{
			// The owner-based overloads all forward to addUnitAction with owner, so they add
			// nothing while owner is null.
			return addUnitAction(owner, animType);
		}

		/// <summary>
		/// Add Command animation to execute, use owner's unit and valid anim duration
		/// </summary>
		public UnitAction addAction(Logic.GameEnum.eAnims animType, double timeSeconds)
		{
			return addUnitAction(owner, animType, timeSeconds);
		}

		/// <summary>
		/// Add Command animation to execute, use owner's unit and valid anim duration and params
		/// </summary>
		public UnitAction addAction(Logic.GameEnum.eAnims animType, double timeSeconds, Logic.IDataParams actionParams)
		{
			return addUnitAction(owner, animType, timeSeconds, actionParams);
		}

		/// <summary>
		/// Add Command animation to execute, use owner's unit and valid anim duration and params
		/// </summary>
		public UnitAction addAction(Logic.GameEnum.eAnims animType, double timeSeconds, Logic.IDataParams actionParams, Type actionClass)
		{
			return addUnitAction(owner, animType, timeSeconds, actionParams, actionClass);
		}

		/// <summary>
		/// Add Command animation to execute
		/// </summary>
		public UnitAction addUnitAction(BattleUnit _owner, Logic.GameEnum.eAnims animType)
		{
			// Defaults to zero time with no params or action class. Every overload chain ends in
			// the five-argument addUnitAction.
			return addUnitAction(_owner, animType, 0);
		}
		
		/// <summary>
		/// Add Command animation to execute with defined time in seconds
		/// </summary>
		public UnitAction addUnitAction(BattleUnit _owner, Logic.GameEnum.eAnims animType, double timeSeconds)
		{
			return addUnitAction(_owner, animType, timeSeconds, null);
		}

		public UnitAction addUnitAction(BattleUnit _owner, Logic.GameEnum.eAnims animType, double timeSeconds, Logic.IDataParams actionParams)
		{
			return addUnitAction(_owner, animType, timeSeconds, actionParams, null);
		}

		public UnitAction addUnitAction(BattleUnit _owner, Logic.GameEnum.eAnims animType, double timeSeconds, Logic.IDataParams actionParams, Type actionClass)
		{
			// With no owning unit nothing is added and null is returned; the same happens when
			// UnitAction.createAction yields null.
			if (_owner == null)
				return null;

			UnitAction action = UnitAction.createAction(_owner, this, animType, timeSeconds, actionParams, actionClass);
			if (action == null)
				return null;

			// Actions are appended in the order the add calls are made.
			actions.Add(action);
			return action;
		}

		/////////////////////////////////////////////////////////////////////////
		///                            Animated popups			              ///
		/////////////////////////////////////////////////////////////////////////
		protected virtual void createPopupEffect( BattleUnit unit, string text )
		{
			// Uses battle, so the command must not have been cleared yet.
			var arena = battle.battleArena;

			Geom2d.Rect bbox = unit.HeroObject.GetChildBBox( "" );
			UnityEngine.Vector2 pos;
			pos.x = unit.HeroObject.X;
			// Places the popup above the unit, with both offsets scaled by Zoom: for Y = 200,
			// bbox.Y = -100 and Zoom = 0.5 the result is 200 - 50 - 17.5 = 132.5.
			pos.y = unit.HeroObject.Y + bbox.Y * unit.HeroObject.Zoom;
			pos.y -= 35.0f * unit.HeroObject.Zoom;

			// The effect is taken from the arena's pool of inactive effects and must be
			// constructed as a pet-ability effect before its text is set and it is started.
			var effect = arena.battleEffects.RetainInactiveEffect();
			effect.Construct( Animations.BattleEffect.Type.PET_ABILITY );
			// The given text goes through TextManager.GetText before display rather than being
			// shown as passed.
			effect.Text.SetText( TextManager.Singleton.GetText( text ) );
			// Starts at the computed position, with the third argument true for units that are not
			// on the left.
			effect.Start( pos.x, pos.y, !unit.IsLeft );

			arena.battleEffects.ReleaseActiveEffect( effect );
		}

		public virtual bool IsLocked
		{
			get
			{
				// Base commands never report themselves as locked; subclasses can override this
				// property.
				return false;
			}
		}
	}

	/// <summary>
	/// Holds a buff id, a target id and the number of turns that buff still has on that target.
	/// </summary>
	public class BuffInf
	{
		public int buffId;
		public int targetId;
		public int turns;

		public BuffInf(int buffId, int targetId, int turns)
		{
			this.buffId = buffId;
			this.targetId = targetId;
			this.turns = turns;
		}

		/// <summary>
		/// Decrease turns of buff
		/// </summary>
		/// <returns>Return false if turns remaining</returns>
		public bool dec()
		{
			// Decrements first, then tests, so a buff with turns = 1 reports expired on the first
			// call and one with 3 on the third. A value already at 0 or below keeps going negative
			// and still reports expired.
			turns--;
			return turns <= 0;
		}
	}
}
