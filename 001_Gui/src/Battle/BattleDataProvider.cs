/*
 * Turns a serialized battle (two teams plus a command list) into a stream of BattleCommand objects
 * for a BattleController. In managed battles it also stops at split points so the player's choice
 * can be sent to the server and the chosen branch's commands appended. CommandStream pulls
 * commands through BattleCommandSource, which walks mCommands by mCurCommandId. When the list runs
 * out while the battle is still controllable, it hands back a locked PauseCommand that
 * AppendBattleStage or unpausing later unlocks. mState moves from Controllable to
 * ControllableNoDecisions after a choice is sent, to ControllableForceFinish on a forced finish,
 * and to Uncontrollable once a finished stage or a failure arrives. Callers alternate
 * ApplyNextCommand and CompleteCommand, and UnitProvider exposes the teams and reports units added
 * later.
 */
using System;
using System.Collections.Generic;

using Logic;
using ProtocolModels = Logic.ProtocolModels;

namespace Battle
{


public class BattleDataProvider
	: IBattleProviderControl
{
	/// <summary>
	/// A command with no owner or target that reports itself locked until Unlock is called.
	/// CommandStream.CompleteCommand refuses to finish a locked command, so this one holds the
	/// stream in place.
	/// </summary>
	private class PauseCommand : BattleCommand
	{
		private bool mIsLocked = true;

		public PauseCommand(BattleController battle) : base(battle, 0, null, null, null)
		{}

		public override bool IsLocked
		{
			get { return mIsLocked; }
		}
		public void Unlock() { mIsLocked = false; }
	}

	enum State
	{
		Uncontrollable,
		Controllable,
		ControllableNoDecisions,
		ControllableForceFinish
	}

	/// <summary>
	/// Holds one current command at a time. A pending start command takes priority over the source,
	/// and retired commands are kept until Reset calls clear() on each of them.
	/// </summary>
	class CommandStream : ICommandStream
	{
		private Func<BattleCommand> mCommandSource;
		private BattleCommand mStartCommand = null;
		private BattleCommand mCurCommand = null;
		private bool mIsValid;
		/// <summary>
		/// Starts true so that the first ApplyNextCommand fetches a command instead of returning
		/// early.
		/// </summary>
		private bool mIsCommandCompleted = true;
		private List<BattleCommand> mOldCommands = new List<BattleCommand>();

		public CommandStream(Func<BattleCommand> commandSource)
		{
			// Clear runs first, so a null source leaves the stream invalid, and the provider
			// constructor then stops before setting mIsValid.
			Clear();
			if (null != commandSource)
			{
				mCommandSource = commandSource;
				mIsValid = true;
			}
		}

		public bool IsValid { get { return mIsValid; } }
		public BattleCommand CurCommand { get { return mCurCommand; } }
		public bool IsCurCommandCompleted { get { return mIsCommandCompleted; } }

		public void Clear()
		{
			Reset();

			mCommandSource = null;
			mIsValid = false;
		}

		/// <summary>
		/// Unlike Clear, this keeps the source and validity, so the same stream can start pulling
		/// commands again.
		/// </summary>
		public void Reset()
		{
			mStartCommand = null;
			mIsCommandCompleted = true;

			if (null != mCurCommand)
			{
				mOldCommands.Add(mCurCommand);
				mCurCommand = null;
			}

			for (int i = 0; i < mOldCommands.Count; ++i)
				mOldCommands[i].clear();
			mOldCommands.Clear();
		}

		public void SetStartCommand(StartCmd cmd)
		{
			mStartCommand = cmd;
		}

		/// <summary>
		/// Returns true without advancing while the current command is unfinished. Otherwise it
		/// retires that command, takes the start command or the next one from the source,
		/// initialises it and marks it unfinished. It returns false only when no command is
		/// available, and onComandInit runs only when init returns true.
		/// </summary>
		public bool ApplyNextCommand(bool fastInit, Action onComandInit)
		{
			if (!mIsCommandCompleted)
				return true;

			if (mCurCommand != null)
			{
				mOldCommands.Add(mCurCommand);
				mCurCommand = null;
			}

			if (mStartCommand != null)
			{
				mCurCommand = mStartCommand;
				mStartCommand = null;
			}

			if (mCurCommand == null && mCommandSource != null)
				mCurCommand = mCommandSource();

			if (mCurCommand == null)
				return false;

			if (mCurCommand.init(fastInit))
			{
				if (onComandInit != null)
					onComandInit();
			}

			mIsCommandCompleted = false;
			return true;
		}

		/// <summary>
		/// Returns true only the first time an active, unlocked command is completed. A locked
		/// PauseCommand stays unfinished and is not done(), so ApplyNextCommand keeps returning
		/// true without advancing until it is unlocked.
		/// </summary>
		public bool CompleteCommand()
		{
			bool validCommandCompleted = false;

			if (null != mCurCommand)
			{
				if (!mCurCommand.IsLocked)
				{
					validCommandCompleted = !mIsCommandCompleted;
					mIsCommandCompleted = true;
					mCurCommand.done();
				}
			}

			return validCommandCompleted;
		}
	}

	// ==============================================================

	private BattleController mBattleController;
	private BattleSerializer.BattleSerializer mBattleSerializer;
	private CommandStream mCommandStream;

	/// <summary>
	/// Index of the last command handed to the stream; -1 means none yet, and BattleCommandSource
	/// increments it before reading.
	/// </summary>
	private int mCurCommandId = -1;
	private int mAttackerId;

	private State mState;

	private bool mIsValid;
	private bool mIsInteractive;
	private bool mIsNPC;
	/// <summary>
	/// Command count at which a decision is due: CompleteCommand sends the choice when
	/// mCurCommandId equals mNextSplitId - 1. For example, a split of 5 sends the choice after
	/// index 4. A value of Count + 1 can never match.
	/// </summary>
	private int mNextSplitId = -1;
	private int mNextSplitMana;
	private List<BattleSerializer.CommandSerializer> mCommands = new List<BattleSerializer.CommandSerializer>();
	private List<BattleSerializer.CommandSerializer> mDefaultCommands; // commands that will be used if player does not specify selection upon split

	/// <summary>
	/// Current stage data, whose splitData entries are the choices that mCurChoice indexes into.
	/// </summary>
	private ManagedBattleData mCurSplitData;
	/// <summary>
	/// PauseCommand currently stalling the stream, or null; pausing and running out of commands
	/// share this one slot.
	/// </summary>
	private PauseCommand mLocker = null;
	private bool mIsPaused = false;

	private int mCurChoice = 0;

	public BattleDataProvider(BattleController controller, ManagedBattleData battleData, bool isNPC)
	{
		mIsValid = false;

		mBattleController = controller;
		mBattleSerializer = battleData.battleData;
		mIsNPC = isNPC;
		mCommandStream = new CommandStream(BattleCommandSource);

		// So I did not find a better way to pass pets
		for (int i = 0; i < mBattleSerializer.teams.Count; ++i)
		{
			// Pets are removed here; pets that appear in a finished stage's teams are added back
			// through UnitProviderImpl.OnRefreshUnits and AddPet.
			mBattleSerializer.teams[i].RemoveAll((unit) => { return unit.isPet(); } );
		}

		// assuming initial attacker is the fastest in the team
		mAttackerId = mBattleSerializer.teams[0][0].Id;

		if (null != mBattleSerializer && null != mBattleSerializer.commands)
		{
			mDefaultCommands = mBattleSerializer.commands;
		}
		else
		{
			mDefaultCommands = new List<BattleSerializer.CommandSerializer>(); // empty list
		}

		// Each early return leaves mIsValid false, so IsValid reports the battle as unusable.
		if (!mCommandStream.IsValid)
			return;

		if (null == mBattleSerializer.teams)
			return;

		if (mBattleSerializer.teams.Count != 2)
			return;

		if (null == mBattleSerializer.commands)
			return;

		if (mBattleSerializer.commands.Count == 0)
			return;

		mIsValid = true;

		mIsInteractive = battleData.isBattleManaged;
		mNextSplitMana = 50; // default generation

		if (battleData.isBattleFinished)
		{
			mState = State.Uncontrollable;

			mNextSplitId = mDefaultCommands.Count + 1; // will be unreachable

			mCommands = mDefaultCommands;
		}
		else
		{
			mState = State.Controllable;

			mCurSplitData = battleData;
			mNextSplitId = battleData.splitCommandNum;

			// Only the commands before the split are copied; the rest come from the chosen branch.
			// For example, splitCommandNum 3 copies indices 0 to 2, so the default list must hold
			// at least that many entries.
			for (int i = 0; i < mNextSplitId; ++i)
				mCommands.Add(mDefaultCommands[i]);

			RefreshManaPrediction();
		}
	}

	private BattleCommand BattleCommandSource()
	{
		if (mIsPaused)
		{
			mLocker = new PauseCommand(mBattleController);
			return mLocker;
		}

		// When createCommand yields null, that entry is skipped, but mCurCommandId has still
		// advanced, so it is never retried.
		while (mCurCommandId + 1 < mCommands.Count)
		{
			mCurCommandId++;

			BattleSerializer.CommandSerializer command = mCommands[mCurCommandId];

			BattleUnit owner = mBattleController.getUnit(command.owner);
			BattleUnit target = mBattleController.getUnit(command.target);

			BattleCommand output = BattleCommand.createCommand(mBattleController, command.cmd, owner, target, command);

			if (null != output)
				return output;
		}

		// Commands may still arrive, through a branch, a new stage or a forced finish, so the
		// stream stalls on a locked pause until AppendBattleStage unlocks it.
		if (mState != State.Uncontrollable)
		{
			mLocker = new PauseCommand(mBattleController);
			return mLocker;
		}

		// Fires on every fetch past the end, because the stream asks the source again each time
		// ApplyNextCommand runs with nothing current.
		if (mOnLastCommandFinish != null)
			mOnLastCommandFinish();

		return null;
	}

	#region "Control"

	/// <summary>
	/// Private backing events with explicit interface accessors, so only this class can raise them.
	/// </summary>
	private event Action mOnLastCommandFinish;
	event Action IBattleProviderControl.OnLastCommandFinish
	{
		add { mOnLastCommandFinish += value; }
		remove { mOnLastCommandFinish -= value; }
	}

	private event Action mOnDecisionSend;
	event Action IBattleProviderControl.OnDecisionSend
	{
		add { mOnDecisionSend += value; }
		remove { mOnDecisionSend -= value; }
	}

	private event Action mOnChoicesUpdate;
	event Action IBattleProviderControl.OnChoicesUpdate
	{
		add { mOnChoicesUpdate += value; }
		remove { mOnChoicesUpdate -= value; }
	}

	private event Action<IBattleProviderControl> mOnCommandProcess;
	event Action<IBattleProviderControl> IBattleProviderControl.OnCommandProcess
	{
		add { mOnCommandProcess += value; }
		remove { mOnCommandProcess -= value; }
	}

	private event Action mOnBattleFail;
	event Action IBattleProviderControl.OnBattleFail
	{
		add { mOnBattleFail += value; }
		remove { mOnBattleFail -= value; }
	}

	bool IBattleProviderControl.Pause
	{
		get { return mIsPaused; }
		// Unpausing unlocks whatever PauseCommand sits in mLocker, including one created because
		// commands ran out. Pausing does not stop the current command; only the next fetch returns
		// a pause.
		set
		{
			if (mIsPaused && !value && mLocker != null)
			{
				mLocker.Unlock();
				mLocker = null;
			}
			mIsPaused = value;
		}
	}

	bool IBattleProviderControl.IsControllable { get { return mState != State.Uncontrollable; } }
	bool IBattleProviderControl.IsInteractive { get { return mIsInteractive; } }
	int IBattleProviderControl.CurCommandId { get { return mCurCommandId; } }

	int IBattleProviderControl.ChoiceTime { get { return mState != State.Uncontrollable ? mNextSplitId : -1; } }
	int IBattleProviderControl.ChoiceManaAvailable { get { return mNextSplitMana; } }
	/// <summary>
	/// In Controllable, every splitData entry is a choice; ChoiceName labels indexes 0 and 1
	/// itself.
	/// </summary>
	int IBattleProviderControl.NumChoices
	{
		get
		{
			switch (mState)
			{
			case State.Uncontrollable			: return 0;
			case State.Controllable				: return mCurSplitData.splitData.Count;
			case State.ControllableNoDecisions	: return 2; // auto + skip
			case State.ControllableForceFinish	: return 1; // none
			}
			return 0;
		}
	}

	int IBattleProviderControl.NextChoice
	{
		get { return mCurChoice; }
		// Clamps to the valid range: with 3 choices, 7 becomes 2 and -4 becomes 0. With NumChoices
		// 0, Math.Min(0, -1) yields -1.
		set { mCurChoice = Math.Min(Math.Max(0, value), ((IBattleProviderControl)this).NumChoices - 1); }
	}

	/// <summary>
	/// Returns -1 when not interactive or out of range; refChoiceId is written only on success.
	/// </summary>
	int IBattleProviderControl.ChoiceId2AbilityProtoId(int choiceId, ref int refChoiceId)
	{
		if (((IBattleProviderControl)this).IsInteractive && mCurSplitData != null && mCurSplitData.splitData != null)
		{
			if (choiceId >= 0 && choiceId < mCurSplitData.splitData.Count)
			{
				ManagedBattleSplitData refData = mCurSplitData.splitData[choiceId];

				refChoiceId = refData.commandsRefChoiceId;
				return refData.abilityProtoId;
			}
		}

		return -1;
	}

	int IBattleProviderControl.ChoiceManaCost(int choiceId)
	{
		if (((IBattleProviderControl)this).IsInteractive && mCurSplitData != null && mCurSplitData.splitData != null)
		{
			if (choiceId >= 0 && choiceId < mCurSplitData.splitData.Count)
			{
				List<BattleSerializer.CommandSerializer> refData = mCurSplitData.splitData[choiceId].commands;
				// The cost is read from the branch's first command, and only when that command is
				// an ability; anything else gives 0.
				BattleSerializer.AbilitySerializer ability = (refData != null && refData.Count > 0 ? refData[0] : null) as BattleSerializer.AbilitySerializer;
				if (ability != null)
					return ability.mana;
			}
		}

		return 0;
	}

	string IBattleProviderControl.ChoiceName(int choiceId)
	{
		if (choiceId == 0)	return "AUTOMATIC";
		if (choiceId == 1)	return "NONE";

		int dummy = -1;
		int abilityId = ((IBattleProviderControl)this).ChoiceId2AbilityProtoId(choiceId, ref dummy);
		// Indexes from 2 upward need an ability proto id above 0; otherwise the name is empty.
		if (abilityId > 0)
		{
			return Common.TextManager.Singleton.GetText(GameData.abilityProto(abilityId).name);
		}

		return string.Empty;
	}

	#endregion

	#region "Battle data - IBattle"
	/// <summary>
	/// Subscribers to OnLastCommandFinish and OnBattleFail are kept. IsValid tests mIsValid first,
	/// so the nulled serializer is not read afterwards.
	/// </summary>
	public void Clear()
	{
		mCommandStream.Clear();

		mBattleSerializer = null;

		mOnDecisionSend = null;
		mOnChoicesUpdate = null;
		mOnCommandProcess = null;

		mIsValid = false;
	}

	private string GetStepCommandName()
	{
		return "battle." + (mIsNPC ? "npc_step" : "hero_step");
	}

	/// <summary>
	/// Replays from the first command while keeping mCommands. The locker is unlocked before Reset
	/// retires it. With interactivity off, ChoiceId2AbilityProtoId and ChoiceManaCost report
	/// nothing.
	/// </summary>
	public void ResetCommandStream()
	{
		if (mIsValid)
		{
			if (mLocker != null)
			{
				mLocker.Unlock();
				mLocker = null;
			}

			mCommandStream.Reset();
			mCurCommandId = -1;
			mIsInteractive = false;
		}
	}

	/// <summary>
	/// A finished stage replaces the teams and the whole command list. An unfinished one only moves
	/// the split, because CompleteCommand has already appended the chosen branch. Null stops the
	/// battle at the current commands and raises OnBattleFail. Every path unlocks the stalled
	/// stream and returns true.
	/// </summary>
	public bool AppendBattleStage(ManagedBattleData stageData)
	{
		if (stageData != null)
		{
			mCurSplitData = stageData;

			if (stageData.isBattleFinished)
			{
				// This runs while mBattleSerializer still points at the previous stage, so AddPet
				// checks and extends those team lists.
				mUnitProvider.OnRefreshUnits(stageData.battleData.teams);

				mBattleSerializer = stageData.battleData;
				mCommands = stageData.battleData.commands;
				mNextSplitId = mCommands.Count + 1; // will be unreachable
				mState = State.Uncontrollable;
			}
			else
			{
				mNextSplitId = stageData.splitCommandNum;
				mState = State.Controllable;
			}

			RefreshManaPrediction();
		}
		else
		{
			mNextSplitId = mCommands.Count + 1; // will be unreachable
			mState = State.Uncontrollable;

			if (mOnBattleFail != null)
				mOnBattleFail();
		}

		if (mLocker != null)
		{
			mLocker.Unlock();
			mLocker = null;
		}

		RefreshChoices();
		return true;
	}

	/// <summary>
	/// Walks the commands up to the split, tracking the attacker's mana. A change command owned by
	/// the attacker with mana &gt;= 0 sets it, an attacker ability subtracts its cost, and any
	/// change entry for the attacker sets it again. For example, 50 minus an ability costing 20
	/// gives 30, and a later entry with 45 sets 45.
	/// </summary>
	private void RefreshManaPrediction()
	{
		int totalCmd = Math.Min(mNextSplitId, mCommands.Count);

		// Includes the command at mCurCommandId itself; -1 starts from 0.
		for (int i = Math.Max(mCurCommandId, 0); i < totalCmd; ++i)
		{
			BattleSerializer.CommandSerializer cmd = mCommands[i];

			if (cmd.owner == mAttackerId)
			{
				BattleSerializer.ChangesCmdSerialzer changes = cmd as BattleSerializer.ChangesCmdSerialzer;
				if (changes != null && changes.change.mana >= 0)
					mNextSplitMana = changes.change.mana;

				BattleSerializer.AbilitySerializer ability = cmd as BattleSerializer.AbilitySerializer;
				if (ability != null)
					mNextSplitMana = mNextSplitMana - ability.mana;
			}

			int changeCount = cmd.changes != null ? cmd.changes.Count : 0;
			for (int j = 0; j < changeCount; ++j)
			{
				if (cmd.changes[j].id == mAttackerId)
					mNextSplitMana = cmd.changes[j].mana;
			}
		}
	}

	/// <summary>
	/// &amp;&amp; short-circuits, so after Clear the null serializer is not touched.
	/// </summary>
	public bool IsValid { get { return mIsValid && mBattleSerializer.isValid(); } }
	public List<List<BattleSerializer.UnitSerializer>> Teams { get { return mBattleSerializer.teams; } }
	public byte Winner { get { return mBattleSerializer.winner; } }
	public short Turn { get { return mBattleSerializer.turn; } }

	public byte IsGroup { get { return mBattleSerializer.isGroup; } }
	public int ArenaId { get { return mBattleSerializer.arenaId; } }

	public byte IsConcert { get { return mBattleSerializer.isConcert; } }
	public int ConcertId { get { return mBattleSerializer.concertId; } }
	public short ConcertLevel { get { return mBattleSerializer.concertLevel; } }
	public int ConcertPrototypeId { get { return mBattleSerializer.concertPrototypeId; } }
	public string TeamName(int teamId) { return mBattleSerializer.teamsName[teamId]; }
	public byte TeamSubGroup(int teamId) { return mBattleSerializer.teamsSubGroup[teamId]; }

	public byte IsQuest { get { return mBattleSerializer.isQuest; } }
	public int QuestId { get { return mBattleSerializer.questId; } }
	public int QuestMoney { get { return mBattleSerializer.questMoney; } }
	public int QuestStars { get { return mBattleSerializer.questStars; } }
	public int QuestItem { get { return mBattleSerializer.questItem; } }
	public byte QuestCompleted { get { return mBattleSerializer.questCompleted; } }

	public byte RegionId { get { return mBattleSerializer.regionId; } }
	public byte WarCoins { get { return mBattleSerializer.warCoins; } }

	public BattleSerialiser.PrizeSerializer Reward { get { return mBattleSerializer.reward; } }

	public BattleSerializer.VersionKeeper Version { get { return mBattleSerializer.ver; } }

	public IBattleProviderControl Control { get { return this; } }
	#endregion

	#region "Downward communications"

	private void RefreshChoices()
	{
		((IBattleProviderControl)this).NextChoice = ((IBattleProviderControl)this).NextChoice;

		if (mOnChoicesUpdate != null)
			mOnChoicesUpdate();
	}

	public BattleCommand CurCommand { get { return mCommandStream.CurCommand; } }

	public bool IsCurCommandCompleted { get { return mCommandStream.IsCurCommandCompleted; } }

	public void SetStartCommand(StartCmd cmd)
	{
		mCommandStream.SetStartCommand(cmd);
	}

	/// <summary>
	/// OnCommandProcess fires after every call, even when nothing advanced or no command was left.
	/// </summary>
	public bool ApplyNextCommand(bool fastInit, Action onComandInit)
	{
		bool ok = mCommandStream.ApplyNextCommand(fastInit, onComandInit);

		if (mOnCommandProcess != null)
			mOnCommandProcess(this);

		return ok;
	}

	/// <summary>
	/// In Controllable, this asks the server to force a finish, switches to the default commands
	/// with an unreachable split and returns false; the finished stage arrives later through
	/// AppendBattleStage. In Uncontrollable, it plays out every remaining command with fastInit. In
	/// any other state it returns false.
	/// </summary>
	public bool CompleteAllCommands()
	{
		if (mState == State.Controllable)
		{
			var fastEnd = new ProtocolModels.BattleNextStepRequestProtocolModel();
			fastEnd.forceFinish = true;

			GameCore.NetworkClient.SendQuery(GetStepCommandName(), fastEnd);
			Log.w("!!! battle.step : FINISH {0}", mCurCommandId);

			mState = State.ControllableForceFinish;

			// mDefaultCommands is null once CompleteCommand has sent a non-matching choice, and
			// mCommands is then left as it is.
			if (mDefaultCommands != null)
			{
				mCommands = mDefaultCommands;
				mNextSplitId = mDefaultCommands.Count + 1;

				RefreshManaPrediction();
			}

			return false;
		}

		// Fast applies commands, skipping animations

		if (mState != State.Uncontrollable)
			return false;

		// Stops when the source returns null at the end, which also raises OnLastCommandFinish; a
		// command that stays locked returns false instead.
		while (ApplyNextCommand(true, null))
		{
			CompleteCommand();
			if (!IsCurCommandCompleted)
				return false;
		}

		return true;
	}

	public bool CompleteCommand()
	{
		bool isCommandComplete = mCommandStream.CompleteCommand();

		// Matches only while Controllable, and the state changes below, so each split sends its
		// choice once.
		if (mState != State.Uncontrollable
			&& mCurCommandId == mNextSplitId - 1
			&& mState == State.Controllable)
		{
			int choiceIndex = ((IBattleProviderControl)this).NextChoice;
			// NextChoice is an index into splitData; the server expects that entry's choiceId. The
			// index is used again when the chosen commands are appended.
			int choice = mCurSplitData.splitData[choiceIndex].choiceId;

			var step = new ProtocolModels.BattleNextStepRequestProtocolModel();
			step.choiceId = (sbyte)choice;

			GameCore.NetworkClient.SendQuery(GetStepCommandName(), step);
			Log.w("!!! battle.step : STEP {0}", mCurCommandId);

			if (mOnDecisionSend != null)
				mOnDecisionSend();

			mState = State.ControllableNoDecisions;

			// The two-entry list after a decision keeps 0 as automatic; any other earlier choice
			// becomes index 1.
			if (mCurChoice != 0)
				mCurChoice = 1;

			RefreshChoices();

			// The chosen branch joins mCommands, so the source keeps playing until
			// AppendBattleStage sets the next split.
			mCommands.AddRange(mCurSplitData.splitData[choiceIndex].commands);

			// The defaults are kept only when the choice equals the configured FullAutoBattle
			// value (0 if unset). Otherwise CompleteAllCommands can no longer switch to them.
			if (choice != Config.GetValue(ConfigParam.FullAutoBattle, 0))
				mDefaultCommands = null;
		}

		return isCommandComplete;
	}

	#endregion

	#region "UnitProvider"
	/// <summary>
	/// Re-adds pets from refreshed teams, but only when an OnNewUnit listener is set.
	/// </summary>
	private class UnitProviderImpl : UnitProvider
	{
		public UnitProviderImpl(BattleDataProvider provider)
		{
			mDataProvider = provider;
		}

		public void OnRefreshUnits(List<List<BattleSerializer.UnitSerializer>> newTeams)
		{
			if (mOnNewUnit != null)
			{
				for (int team = 0; team < newTeams.Count; ++team)
				{
					for (int unit = 0; unit < newTeams[team].Count; ++unit)
					{
						BattleSerializer.PetSerializer pet = newTeams[team][unit] as BattleSerializer.PetSerializer;
						if (pet != null)
						{
							AddPet(pet, team);
						}
					}
				}
			}
		}
	}

	private UnitProviderImpl mUnitProvider;
	/// <summary>
	/// Created on first read; AppendBattleStage uses this field directly.
	/// </summary>
	public UnitProvider UnitProvider
	{
		get
		{
			if (mUnitProvider == null)
				mUnitProvider = new UnitProviderImpl(this);

			return mUnitProvider;
		}
	}
	#endregion
}

/// <summary>
/// Every query goes through the provider's current teams and returns nothing, or null, while the
/// provider is invalid.
/// </summary>
public abstract class UnitProvider
{
	protected BattleDataProvider mDataProvider;
	protected Action<BattleSerializer.UnitSerializer, int> mOnNewUnit;

	protected UnitProvider() {}

	/// <summary>
	/// A new listener is immediately called for every existing non-null unit; the assignment is
	/// ignored while the provider is invalid.
	/// </summary>
	public Action<BattleSerializer.UnitSerializer, int> OnNewUnit { set
	{
		if (mDataProvider.IsValid)
		{
			mOnNewUnit = value;

			if (mOnNewUnit != null)
			{
				var teams = mDataProvider.Teams;

				for (int team = 0; team < teams.Count; team++)
				{
					int teamSize = teams[team].Count;

					for (int unit = 0; unit < teamSize; ++unit)
					{
						BattleSerializer.UnitSerializer serializer = teams[team][unit];

						if (serializer != null)
							mOnNewUnit(serializer, team);
					}
				}
			}
		}
	}}

	/// <summary>
	/// Skips a pet whose id is already in the team; otherwise it appends the pet to the live team
	/// list and notifies.
	/// </summary>
	public void AddPet(BattleSerializer.PetSerializer pet, int teamId)
	{
		if (mDataProvider.IsValid)
		{
			List<BattleSerializer.UnitSerializer> team = mDataProvider.Teams[teamId];
			int teamSize = team.Count;

			for (int i = 0; i < teamSize; ++i)
			{
				if (team[i].Id == pet.Id)
					return;
			}
			team.Add(pet);

			if (mOnNewUnit != null)
			{
				mOnNewUnit(pet, teamId);
			}
		}
	}

	public IEnumerable<BattleSerializer.UnitSerializer> TeamUnits(int teamId)
	{
		if (mDataProvider.IsValid)
		{
			var teams = mDataProvider.Teams;
			// The count is taken when enumeration starts, so units added during enumeration are
			// not yielded.
			int nCount = teams[teamId].Count;

			for (int i = 0; i < nCount; ++i)
			{
				BattleSerializer.UnitSerializer serializer = teams[teamId][i];

				if (serializer != null)
					yield return teams[teamId][i];
			}
		}
	}

	public BattleSerializer.UnitSerializer FirstInTeam(int teamId)
	{
		if (mDataProvider.IsValid)
		{
			List<List<BattleSerializer.UnitSerializer>> teams = mDataProvider.Teams;

			return teams[teamId].Count > 0 ? teams[teamId][0] : null;
		}

		return null;
	}

	public interface UnitHandler
	{
		BattleSerializer.UnitSerializer Fetch { get; }
	}

	/// <summary>
	/// Caches the unit's last known team and position, starting at 0 and 0. When the cached slot no
	/// longer holds the id, it searches every team and updates the cache, and it returns null if
	/// the unit is gone.
	/// </summary>
	private class UnitHandlerImpl : UnitHandler
	{
		private BattleDataProvider mDataProvider;
		private int mUnitId;

		private int mTeam;
		private int mPosInTeam;

		public UnitHandlerImpl(BattleDataProvider dataProvider, BattleSerializer.UnitSerializer unitToFind)
		{
			mDataProvider = dataProvider;
			mUnitId = unitToFind.Id;
		}

		public BattleSerializer.UnitSerializer Fetch
		{
			get
			{
				if (mDataProvider.IsValid)
				{
					List<BattleSerializer.UnitSerializer> team = mDataProvider.Teams[mTeam];

					if ((mPosInTeam < team.Count) && (team[mPosInTeam].Id == mUnitId))
						return team[mPosInTeam];

					// search through teams
					for (int team_i = 0; team_i < mDataProvider.Teams.Count; team_i++)
					{
						team = mDataProvider.Teams[team_i];

						for (int unit_i = 0; unit_i < team.Count; ++unit_i)
						{
							if (team[unit_i].Id == mUnitId)
							{
								mTeam = team_i;
								mPosInTeam = unit_i;

								return team[unit_i];
							}
						}   
					}
				}

				return null;
			}
		}
	}
	/// <summary>
	/// Stores only the unit's id, so Fetch still finds the unit after its list position changes.
	/// </summary>
	public UnitHandler GetUnitHandler(BattleSerializer.UnitSerializer unit)
	{
		return new UnitHandlerImpl(mDataProvider, unit);
	}
}
}
