/*
 * Runs the rules of a match-three board whose model is a grid of Match3Cell objects kept in a
 * saved-state object and mirrored onto an IMiniGameBoard that animates tokens. Each service tick
 * moves cells down and refills holes in the model, but only while no token is animating. A rest
 * check then sets the sleep property, which erases any new lines as combo steps and, once none
 * remain, raises WORLD_SLEEP. That event ends the cascade with a finish test, blocker rows and a
 * combo report. Player swaps enter through TrySwap, are animated first and judged in the swap
 * callback. Erasures look up the reward tables from setMatchConfig, may turn one cell into a
 * silver or gold cup, and append action codes to the game history, while a once-a-second timer
 * shows move hints on a resting board.
 */
using System;
using System.Collections.Generic;
using static GameCore;
using Gui;
using Logic;
using Common;
using Audio;

namespace Match3
{
	/// <summary>
	/// Implements IEventDispatcher by forwarding to a lazily created EventDispatcher, so the events
	/// it raises reach listeners registered on this object, including its own WORLD_SLEEP and
	/// WORLD_AWAKE handlers.
	/// </summary>
	public sealed class Match3Gameplay : IEventDispatcher
	{
		/// <summary>
		/// Number of columns and of playable rows. Each column holds SIZE*2 cells; rows at SIZE and
		/// above are never refilled at random, only reached by blocker shifts, and match and hint
		/// searches stop below them.
		/// </summary>
		public const int SIZE = 8;
		private const int _NORMAL_CELLS_COUNT = 4;

		/// <summary>
		/// Every this many hand moves a blocker row is queued; setMainConfig overwrites it with
		/// turnsToBlock.
		/// </summary>
		private int _movesToBlock = 2;
		private int _movesCount;
		private int _sumComboJewels;
		private bool _isGamePaused;
		private IMiniGameBoard.TokenType _playerType;

		/// <summary>
		/// Chances, as fractions of 1, that a randomly refilled cell is a silver or a gold cup;
		/// setMainConfig divides its percent arguments by 100.
		/// </summary>
		private double _smallCupChance = 0.05;
		private double _bigCupChance = 0.01;

		//seconds without a move before a hint is shown
		private int _hintTimeout = 20;

		/// <summary>
		/// Reward tables copied by setMatchConfig. _eraseChecked reads both, so setMatchConfig has
		/// to run before the first automatic match or the lookups iterate null lists.
		/// </summary>
		private System.Collections.Generic.List<MusBoxInfo> _matchInfoVector;
		private System.Collections.Generic.List<MusBoxInfo> _comboInfoVector;

		//COMBO block
		private int _comboCounter = 1;
		/// <summary>
		/// _comboCounter starts at 1, rises once per cascade step found by the sleep setter, and
		/// returns to 1 on rest or on a failed swap. _regularComboCounter counts automatic matches
		/// in the current cascade, picks the combo reward entry by that count, and is reported and
		/// zeroed in _onWorldSleep.
		/// </summary>
		private int _regularComboCounter;

		//BONUS block
		private int _bonusCupCount;
		/// <summary>
		/// Fraction of bonus cups created by createBonusCup that are gold; the remaining
		/// probability goes to silver.
		/// </summary>
		private double _bonusCupBigCupChance;

		private IMiniGameBoard _board;

		/// <summary>
		/// Null until first assigned, so the first value written through the sleep setter counts as
		/// a transition in either direction.
		/// </summary>
		private bool? _isSleep;

		/// <summary>
		/// Raised by the _HandMoves setter and consumed once by _checkIncreasingBlockers when the
		/// board next comes to rest.
		/// </summary>
		private bool _showBlocks;
		#region savedFields
		/// <summary>
		/// Holds the field, random generator, history, blocker level and hand moves. The properties
		/// below read and write straight through to it, so CurrentSavedState shows their live
		/// values.
		/// </summary>
		private MusBoxSavedState _currentState;
		#endregion
		/// <summary>
		/// Writing a positive multiple of _movesToBlock queues a blocker row: with _movesToBlock 2,
		/// moves 2, 4 and 6 set _showBlocks. A _movesToBlock of 0 makes the modulo throw
		/// DivideByZeroException.
		/// </summary>
		private int _HandMoves
		{
			get { return _currentState.HandMoves; }
			set 
			{ 
				_currentState.HandMoves = value;
				if (_currentState.HandMoves > 0 && _currentState.HandMoves % _movesToBlock == 0)
				{
					_showBlocks = true;
				}
			}
		}

		public MusBoxSavedState CurrentSavedState
		{
			get
			{
				return _currentState;
			}
		}

		/// <summary>
		/// Number of bottom rows turned into gears. Refill, the rest check and bonus cup placement
		/// all start at this row, and _tryFinishGame ends the game only once it exceeds 1.
		/// </summary>
		public int blockedLevel
		{
			get { return _currentState.BlockedLevel; }
			private set { _currentState.BlockedLevel = value; }
		}

		/// <summary>
		/// Indexed field[column][row]. Cells fall toward row 0, and each cell's X and Y are kept
		/// equal to its indices by _swapCells.
		/// </summary>
		public List<List<Match3Cell>> field
		{
			get { return _currentState.Field; }
			private set { _currentState.Field = value; }
		}
		
		/// <summary>
		/// Stored in the saved state, so a restored game keeps drawing from the same generator
		/// object instead of being reseeded.
		/// </summary>
		private Match3Rndm _random
		{
			get { return _currentState.Random; }
			set { _currentState.Random = value; }
		}

		/// <summary>
		/// Each entry is an int array whose first element is a MinigameAction code, followed by
		/// that action's arguments.
		/// </summary>
		public List<int[]> gameHistory
		{
			get { return _currentState.GameHistory; }
			private set { _currentState.GameHistory = value; }
		}

		public uint InitialRandomSeed
		{
			get { return _random.InitialSeed; }
		}

		/// <summary>
		/// Calls of _findAndShowHint since the last check or since _hintRestart.
		/// </summary>
		int _currSec;

		/// <summary>
		/// New game: an empty state gets a generator seeded with seed, then a fresh field is
		/// generated and drawn.
		/// </summary>
		public Match3Gameplay(uint seed, IMiniGameBoard board)
		{
			_currentState = new MusBoxSavedState();
			_board = board;
			_random = new Match3Rndm(seed);
			_init(true);
		}

		/// <summary>
		/// Restores from state: field and generator come from it, and board tokens are rebuilt from
		/// the stored field.
		/// </summary>
		public Match3Gameplay(MusBoxSavedState state, IMiniGameBoard board)
		{
			_currentState = state;
			_board = board;
			_init(false);
		}

		/// <summary>
		/// Turning it on first scans the field for lines. If any are erased, the combo counter
		/// rises and a combo sound plays: counter 2 picks index 1, and any counter of 6 or more
		/// picks 5. _isSleep is then left unchanged, so a later _checkSleeping tries again after
		/// the new falls. Only a scan that finds no line raises WORLD_SLEEP and stores true.
		/// Turning it off from true or unset raises WORLD_AWAKE.
		/// </summary>
		public bool sleep
		{
			get
			{
				return _isSleep.GetValueOrDefault();
			}

			set
			{
				if ((!_isSleep.HasValue || !_isSleep.Value) && value)
				{
					if (_checkMapForMatch())
					{
						_comboCounter++;
						int combo = _comboCounter <= 6 ? _comboCounter - 1 : 5;
						SoundManager.PlaySound("sounds/m3_SOUND_COMBO_" + combo + "_CLASS_snd");
						return;
					}
					else
					{
						dispatchEvent(new MatchGameEvent(GameEvent.WORLD_SLEEP));
					}
				}
				if ((!_isSleep.HasValue || _isSleep.Value) && !value)
				{
					dispatchEvent(new MatchGameEvent(GameEvent.WORLD_AWAKE));
				}
				_isSleep = value;
			}
		}

		/// <summary>
		/// Undoes what _init set up: stops highlighting, detaches the hint handler from the
		/// one-second event and removes the sleep and awake listeners. Without it the one-second
		/// event keeps calling into this object.
		/// </summary>
		public void Clear()
		{
			StopHighlightColor();
			GameCore.LogicSession.oneSecondPassed -= _findAndShowHint;
			_removeEventListeners();
		}

		/// <summary>
		/// The field is emptied only for a new game, because a restored field must be kept.
		/// Listeners are registered before _startGame, which is also what creates the event
		/// dispatcher.
		/// </summary>
		private void _init(bool newGame)
		{
			GameCore.LogicSession.oneSecondPassed += _findAndShowHint;

			if (newGame)
			{
				_emptyField();
			}

			_addEventListeners();
			_startGame(newGame);
		}

		private void _addEventListeners()
		{
			addEventListener(GameEvent.WORLD_AWAKE, _onWorldAwake);
			addEventListener(GameEvent.WORLD_SLEEP, _onWorldSleep);
		}

		private void _removeEventListeners()
		{
			removeEventListener(GameEvent.WORLD_AWAKE, _onWorldAwake);
			removeEventListener(GameEvent.WORLD_SLEEP, _onWorldSleep);
		}

		/// <summary>
		/// Builds SIZE columns of SIZE*2 NONE-typed cells, each passed through destroy(); _addCell
		/// later sets a cell's type and marks it valid.
		/// </summary>
		private void _emptyField()
		{
			field = new System.Collections.Generic.List<System.Collections.Generic.List<Match3Cell>>();
			for (int i = 0; i < SIZE; i++)
			{
				List<Match3Cell> list = new List<Match3Cell>();
				field.Add(list);

				for (int j = 0; j < SIZE*2; j++)
				{
					field[i].Add(new Match3Cell(i, j, IMiniGameBoard.TokenType.NONE));
					field[i][j].destroy();
				}
			}
		}
		
		/// <summary>
		/// Input stays paused for a DelayedCall delay of 500. _unpauseGame then also raises
		/// OPEN_FIRST_TIPS_WINDOW, and the hint count restarts from zero.
		/// </summary>
		private void _startGame(bool newGame)
		{
			if (newGame)
			{
				_makeField();
				_drawGame();
				SoundManager.PlaySound("sounds/m3_start_snd");
			}
			else
			{
				_boardFromField();
			}
			pauseGame(true);
			DelayedCall.SetTimeout(_unpauseGame, 500);

			_hintRestart();
		}

		/// <summary>
		/// Visible rows are placed at their own row with the three-argument AddToken, while rows
		/// from SIZE upward use the column-only form.
		/// </summary>
		private void _boardFromField()
		{
			for (int i = 0; i < SIZE; i++)
			{
				// lower
				for (int j = 0; j < SIZE; j++)
				{
					if (!IsValidCell(i, j))
						continue;
					_board.AddToken(i, j, field[i][j].Type);
				}
				// upper
				for (int j = SIZE; j < SIZE*2; j++)
				{
					if (!IsValidCell(i, j))
						continue;
					_board.AddToken(i, field[i][j].Type);
				}
			}
		}

		/// <summary>
		/// Plays the board's destroy animation. Only its callback pauses the game, appends END_GAME
		/// to the history and dispatches the finished event carrying that history.
		/// </summary>
		public void finishGame()
		{
			_board.DestroyBoard(MusBoxService.Instance.DESTROY_GRAVITY, _dispatchFinishHistory);
		}

		private void _dispatchFinishHistory() {
			pauseGame(true);
			gameHistory.Add(new int[]{(int)MinigameAction.END_GAME});
			dispatchEvent(new MatchGameGameFinishedEvent(gameHistory));
		}

		/// <summary>
		/// Adds tokens column by column from row 0 upward with the column-only AddToken.
		/// </summary>
		private void _drawGame()
		{
			for (int i = 0; i < SIZE; i++)
			{
				for (int j = 0; j < SIZE; j++)
				{
					_board.AddToken(i, field[i][j].Type);
				}
			}
		}

		/// <summary>
		/// Gives each visible cell a random type. If that completes a line of three or more with
		/// cells already placed, the cell is cleared and j is decremented to redraw the same cell,
		/// so no placed line survives. The loop repeats until the draw differs.
		/// </summary>
		private void _makeField()
		{
			for (int i = 0; i < SIZE; i++)
			{
				for (int j = 0; j < SIZE; j++)
				{
					_addCell(i, j);

					List<Match3Cell> list = _checkCell(i, j);

					if (list.Count >= 3)
					{
						field[i][j].destroy();
						j--;
						continue;
					}
				}

			}
		}

		/// <summary>
		/// Shared by the start timer and _blockerShowed; OPEN_FIRST_TIPS_WINDOW is also what
		/// replays a blocker increase that had been deferred during a pause.
		/// </summary>
		private void _unpauseGame()
		{
			pauseGame(false);
			dispatchEvent(new MatchGameEvent(GameEvent.OPEN_FIRST_TIPS_WINDOW));
		}

		public void pauseGame(bool value){
			_isGamePaused = value;
		}

		/// <summary>
		/// Percent arguments become fractions, for example smallCup 5 gives 0.05. pType is the
		/// token type that _getMatchType reports as PLAYER_STYLE.
		/// </summary>
		public void setMainConfig(int smallCup, int bigCup, int turnsToBlock, int bonusCupCount, double bonusCupBigChance, double hintTimer, IMiniGameBoard.TokenType pType) {

			_smallCupChance = smallCup / 100.0;
			_bigCupChance = bigCup / 100.0;

			_movesToBlock = turnsToBlock;

			_bonusCupCount = bonusCupCount;
			_bonusCupBigCupChance = bonusCupBigChance / 100.0;

			_playerType = pType;
		}

		/// <summary>
		/// The lists are copied, so later changes to the caller's lists do not affect lookups,
		/// though the MusBoxInfo entries themselves are shared.
		/// </summary>
		public void setMatchConfig(System.Collections.Generic.List<MusBoxInfo> matchInfo, System.Collections.Generic.List<MusBoxInfo> comboInfo) {
			_comboInfoVector = new List<MusBoxInfo>(comboInfo);
			_matchInfoVector = new List<MusBoxInfo>(matchInfo);
		}

		/// <summary>
		/// delta is ignored; each call is one tick.
		/// </summary>
		public void service(float delta)
		{
			_onTick();
		}

		/// <summary>
		/// The rest check runs even while paused, so sleep transitions and their events still
		/// happen. Model gravity and refill run only when no board token is animating, while
		/// FallDown is issued on every unpaused tick.
		/// </summary>
		private void _onTick()
		{
			if (field == null)
			{
				return;
			}

			_checkSleeping();
			if (_isGamePaused)
				return;
			if (!_board.IsAnythingInAction)
			{
				_checkFallDown();
				_checkAndAddCell();
			}
			_board.FallDown(MusBoxService.Instance.FALL_DOWN_GRAVITY, MusBoxService.Instance.FALL_DOWN_DELAY);
		}

		/// <summary>
		/// Checks vertical condition on jewels
		/// Moves down all jewels that are not supported from below
		/// </summary>
		public void _checkFallDown()
		{
			// Rows are scanned upward within each column, so lower cells settle before those above
			// them move. Upper rows are included so their cells can drop into the visible rows.
			for (int i = 0; i < SIZE; i++)
			{
				for (int j = 0; j < SIZE*2; j++)
				{
					if (!IsValidCell(i, j))
						continue;
					_checkFallDownCell(field[i][j]);
				}
			}
		}

		/// <summary>
		/// Fills holes
		/// </summary>
		public void _checkAndAddCell()
		{
			// Runs after _checkFallDown has packed each column downward, so the holes it fills sit
			// at the top of the playable rows.
			for (int i = 0; i < SIZE; i++)
			{
				for (int j = blockedLevel; j < SIZE; j++)
				{
					if (!IsValidCell(i, j))
					{
						_addCell(i, j);
						_board.AddToken(i, field[i][j].Type);
					}
				}
			}
		}

		private void _addCell(int i, int j)
		{
			// Draws from the saved generator, so the sequence of new cells follows the seed.
			var type = _getRandomStoneType(_random);
			_addCell(i, j, type);
		}

		/// <summary>
		/// Changes only the model cell; callers add or retype the board token themselves.
		/// </summary>
		private void _addCell(int i, int j, IMiniGameBoard.TokenType type)
		{
			field[i][j].Type = type;
			field[i][j].IsValid = true;
		}

		/// <summary>
		/// The board is at rest only when every playable cell from blockedLevel up has a board
		/// token that is valid, idle and typed, and the board itself is not in action. Any hole or
		/// animation sets sleep to false at once.
		/// </summary>
		public void _checkSleeping()
		{
			for (int i = 0; i < SIZE; i++)
			{
				for (int j = blockedLevel; j < SIZE; j++)
				{
					if (_board.TokenAt(i, j) == null || !_board.TokenAt(i, j).IsValid || _board.TokenAt(i, j).IsInAction || _board.TokenAt(i, j).Type == IMiniGameBoard.TokenType.NONE)
					{
						sleep = false;
						return;
					}
				}
			}
			sleep = !_board.IsInAction;
		}

		/// <summary>
		/// Erases every line of three or more among the visible cells and reports whether any was
		/// found. Erased cells are treated as automatic matches.
		/// </summary>
		private bool _checkMapForMatch()
		{
			List<Match3Cell> list = new List<Match3Cell>();
			List<Match3Cell> list2 = new List<Match3Cell>();
			List<Match3Cell> listForDelete;
			bool combo = false;
			Match3Cell initiator;
			for (int i = 0; i < SIZE; i++) {
				for (int j = 0; j < SIZE; j++) {
					if (!IsValidCell(i, j))
						continue;

					list = _checkCell(i, j);
					if (list.Count > 2) {
						combo = true;
						initiator = field[i][j];
						listForDelete = new List<Match3Cell>(list);

						// Among the line's cells, the one whose own check returns the most cells
						// wins. At the crossing of a T made of two three-lines the check returns 5
						// cells against 3 at an end, so the crossing becomes the initiator and all
						// 5 are erased together.
						for (int k = 0; k < list.Count; k++) {
							if (list[k].X == i && list[k].Y == j)
								continue;

							list2 = _checkCell(list[k].X, list[k].Y);

							if (list2.Count > listForDelete.Count) {
								listForDelete = new List<Match3Cell>(list2);
								initiator = list[k];
							}
						}
						_eraseChecked(listForDelete, initiator, false);
					}
				}
			}
			return combo;
		}

		/// <summary>
		/// Stores the number of cells that have a move. The game ends only when none exist and at
		/// least two blocker rows are in place; with blockedLevel 0 or 1 a board without moves does
		/// not end the game.
		/// </summary>
		private bool _tryFinishGame()
		{
			_movesCount = _findAllMoves().Count;
			if (_movesCount == 0 && blockedLevel > 1)
			{
				dispatchEvent(new MatchGameEvent(GameEvent.GAME_FINISH));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns each visible cell for which _checkHint finds a partner, so a single move may be
		/// counted from both of its cells.
		/// </summary>
		private List<Match3Cell> _findAllMoves()
		{
			List<Match3Cell> list = new List<Match3Cell>();
			for (int i = 0; i < SIZE; i++)
			{
				for (int j = 0; j < SIZE; j++)
				{
					if (!IsValidCell(i, j))
						continue;
					if (_checkHint(i, j) != null)
					{
						list.Add(field[i][j]);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Runs when a cascade has ended. The finish test comes before the blocker check, and a row
		/// added here is tested again in _blockerShowed. The combo counters are then reset, the
		/// cascade's automatic-match count is reported if non-zero, and the hint count restarts.
		/// </summary>
		private bool _onWorldSleep(Event evt)
		{
			_tryFinishGame();

			_checkIncreasingBlockers();

			_comboCounter = 1;
			_sumComboJewels = 0;

			if (_regularComboCounter > 0)
			{
				dispatchEvent(new MatchGameComboEvent(_regularComboCounter));
				_regularComboCounter = 0;
			}

			_hintRestart();

			return false;
		}

		private bool _onWorldAwake(Event evt)
		{
			return false;
		}

		/// <summary>
		/// Called once per second. Every _hintTimeout calls it resets the count, even while the
		/// board is awake, so an awake board waits a full further period. On a resting board it may
		/// play a sparkle wave with even odds unless colour highlighting is active, then, unless
		/// paused, shows the first move found scanning columns 4 to 7 and then 0 to 3.
		/// </summary>
		private void _findAndShowHint()
		{
			_currSec++;
			if (_currSec == _hintTimeout)
			{
				_currSec = 0;
				if (!sleep) return;
				
				if (GameUtils.RandomStatic.NextDouble() < 0.5 && !_lessStoneBlinking)
				{
					_showStartWave();
				}

				if (_isGamePaused)
				{
					return;
				}

				const int startColumn = 4;
				Match3Cell c2;
				for (int i = startColumn; i < SIZE; i++)
				{
					for (int j = 0; j < SIZE; j++)
					{
						c2 = _checkHint(i, j);
						if (c2 != null)
						{
							_showHint(field[i][j], c2);
							return;
						}
					}
				}
				// Here j walks columns and i walks rows, so _checkHint(j, i) keeps the
				// column-first order.
				for (int j = 0; j < startColumn; j++)
				{
					for (int i = 0; i < SIZE; i++)
					{
						c2 = _checkHint(j, i);
						if (c2 != null)
						{
							_showHint(field[j][i], c2);
							return;
						}
					}
				}
			}
		}

		private void _showHint(Match3Cell c1, Match3Cell c2)
		{
			_board.ShowHint(c1.X, c1.Y, c2.X, c2.Y);
		}

		/// <summary>
		/// The wave plays only while the LOD level is below the configured MusboxWaveMinLod, which
		/// defaults to 0.95.
		/// </summary>
		private void _showStartWave()
		{
			// reduce lod threshold
			if (LODManager.Level < Config.GetValue(ConfigParam.MusboxWaveMinLod, 0.95f))
				_board.SparkleWave();
		}

		private void _hintRestart()
		{
			_currSec = 0;
		}

		private void _checkIncreasingBlockers()
		{
			// Fires at most once per queued request, because the flag is cleared right after the
			// increase.
			if (_showBlocks)
			{
				_increaseBlockers(null);
				_showBlocks = false;
			}
		}

		/// <summary>
		/// Animates a swap between the tokens at the two cells' positions. If the token's Swap
		/// accepts, the model cells are swapped at once, and func is handed to that Swap call. The
		/// swap sound plays even when a missing or invalid token stops the swap.
		/// </summary>
		private void _change(Match3Cell to, Match3Cell from, Action func)
		{
			SoundManager.PlaySound("sounds/m3_gem_swap_snd");
			var fromToken = _board.TokenAt(to.X, to.Y);
			if (fromToken == null || !fromToken.IsValid)
				return;
			var toToken = _board.TokenAt(from.X, from.Y);
			if (toToken == null || !toToken.IsValid)
				return;
			if (fromToken.Swap(toToken, MusBoxService.Instance.SWAP_TIME, func))
			{
				_swapCells(to, from);
			}
		}

		/// <summary>
		/// Exchanges both grid slots and the cells' X and Y, so each cell's coordinates still name
		/// its slot. For example, cells at (2,3) and (2,4) end with the first at (2,4) and the
		/// second at (2,3).
		/// </summary>
		private void _swapCells(Match3Cell to, Match3Cell from){
			field[to.X][to.Y] = from;
			field[from.X][from.Y] = to;
			int temp;
			temp = to.X;
			to.X = from.X;
			from.X = temp;
			temp = to.Y;
			to.Y = from.Y;
			from.Y = temp;
		}

		/// <summary>
		/// Runs after the model swap. _checkCell returns either nothing or a line of three or more,
		/// so any non-empty result means the swap made a match. The history entry then reads fromI,
		/// fromJ, toI, toJ as passed to TrySwap, since the swap has exchanged the cells'
		/// coordinates. With no match the cells are swapped back and checked again on return.
		/// </summary>
		private void _tryToMove(Match3Cell c1, Match3Cell c2)
		{
			if (!IsValidCell(c1) || !IsValidCell(c2))
				return;

			var listC1 = _checkCell(c1.X, c1.Y);
			var listC2 = _checkCell(c2.X, c2.Y);
			if (listC1.Count > 0 || listC2.Count > 0)
			{
				_HandMoves++;
				gameHistory.Add(new int[] {(int)MinigameAction.PLAYER_SWAP, c1.X, c1.Y, c2.X, c2.Y});
				_eraseChecked(listC1, c1, true);
				_eraseChecked(listC2, c2, true);
			}
			else {
				SoundManager.PlaySound("sounds/m3_bad_move_snd");
				_comboCounter = 1;
				_change(c1, c2, () => _checkCells(c1, c2));
			}
		}

		/// <summary>
		/// Tests both cells after the swap back and erases any line found as an automatic match.
		/// </summary>
		private void _checkCells(Match3Cell c1, Match3Cell c2)
		{
			if (!IsValidCell(c1) || !IsValidCell(c2))
				return;
			_eraseChecked(_checkCell(c1.X, c1.Y), c1, false);
			_eraseChecked(_checkCell(c2.X, c2.Y), c2, false);
		}

		/// <summary>
		/// Destroys every visible valid cell whose type matches the cell at (x, y), records
		/// LESS_STONE with that type's value minus one, and reports count, match type and cells in
		/// a single event. It bypasses _eraseChecked, so no cup is created and the combo counters
		/// stay unchanged.
		/// </summary>
		public void destroyOneColorCells(int x, int y)
		{
			var initiator = field[x][y];
			if (!IsValidCell(initiator))
				return;
			int destroyedCount = 0;
			var deadCells = new List<Match3Cell>();

			for (int i = 0; i < SIZE; i++)
			{
				for (int j = 0; j < SIZE; j++)
				{
					if (IsValidCell(i, j) && Match3Cell.compareTypes(initiator.Type, field[i][j].Type))
					{
						deadCells.Add(field[i][j]);
						PlayBoomAndDestroy(field[i][j]);
						destroyedCount++;
					}
				}
			}

			gameHistory.Add(new int[] {(int)MinigameAction.LESS_STONE, (int)initiator.Type - 1});
			dispatchEvent(new MatchGameLessStoneActiveEvent(destroyedCount, _getMatchType(initiator.Type), deadCells));
			_shakeField(false);

			SoundManager.PlaySound("sounds/m3_bonus_color_snd");
		}

		/// <summary>
		/// Turns up to _bonusCupCount free cells into cups, where free means valid, not already a
		/// cup and at or above blockedLevel. For example, 3 requested with 2 free cells gives 2
		/// cups. Each pick is a random index into the free cells, found by walking them in
		/// column-then-row order.
		/// </summary>
		public void createBonusCup()
		{
			int cupsLeft = _bonusCupCount;
			int freeCellCount = 0;
			for (int i = 0; i < SIZE; i++)
			{
				for (int j = blockedLevel; j < SIZE; j++)
				{
					if (IsValidCell(i, j) && !field[i][j].isCup())
						freeCellCount++;
				}
			}
			if (cupsLeft > freeCellCount)
				cupsLeft = freeCellCount;
			while (cupsLeft > 0)
			{
				// The count drops before each draw because the cell just turned into a cup is now
				// skipped by the isCup test in the walk below.
				var randomFreeCell = _random.randomInt(--freeCellCount);

				for (int i = 0; i < SIZE; i++)
				{
					bool isNext = false;
					for (int j = blockedLevel; j < SIZE; j++)
					{
						if (IsValidCell(i, j) && !field[i][j].isCup())
						{
							if (randomFreeCell == 0)
							{
								// The chances 1 - b and b add to 1, so any draw below 1 places a
								// cup: with b = 0.2, a draw below 0.8 gives SILVER and the rest
								// GOLD.
								_addCell(i, j, _generateCup(1d-_bonusCupBigCupChance, _bonusCupBigCupChance));
								_board.TokenAt(i, j).ChangeType(field[i][j].Type, MusBoxService.Instance.CHANGE_TYPE_SPEED);
								cupsLeft--;
								isNext = true;
								break;
							}
							randomFreeCell--;
						}
					}
					if (isNext)
						break;
				}
			}
			gameHistory.Add(new int[] {(int)MinigameAction.BONUS});
			// Forcing sleep false after a delay of 400 raises WORLD_AWAKE if the board was
			// resting, so the next rest raises WORLD_SLEEP again.
			DelayedCall.SetTimeout(() => { sleep = false; }, 400);
		}

		/// <summary>
		/// NONE and GEAR cells never fall. Any other cell swaps with the invalid cell below it
		/// until it reaches row 0 or rests on a valid cell; _swapCells lowers cell.Y, which moves
		/// the loop along.
		/// </summary>
		private void _checkFallDownCell(Match3Cell cell)
		{
			if (cell.Type == IMiniGameBoard.TokenType.NONE || cell.Type == IMiniGameBoard.TokenType.GEAR)
				return;

			// go down while not blocked	
			if (cell.Y > 0 && !IsValidCell(cell.X, cell.Y - 1))
			{
				while (cell.Y > 0 && !IsValidCell(cell.X, cell.Y - 1))
				{
					_swapCells(field[cell.X][cell.Y - 1], field[cell.X][cell.Y]);
				}
			}
		}

		/// <summary>
		/// One draw chooses both cup and colour. With chances 0.05 and 0.01, a draw of 0.03 gives
		/// SILVER, 0.055 gives GOLD, and anything from 0.06 up gives a normal type.
		/// </summary>
		private IMiniGameBoard.TokenType _getRandomStoneType(Match3Rndm random)
		{
			double decide = random.random();
			var res = IMiniGameBoard.TokenType.NONE;
			if (decide < _smallCupChance + _bigCupChance)
			{
				res = decide < _smallCupChance ? IMiniGameBoard.TokenType.SILVER : IMiniGameBoard.TokenType.GOLD;
				return res;
			}
			else
			{
				res = (IMiniGameBoard.TokenType)random.randomInt(1, 4);
			}
			return res;
		}

		/// <summary>
		/// While paused, it registers itself for OPEN_FIRST_TIPS_WINDOW and returns, so the
		/// increase replays on the next unpause. It returns true only when run by that event while
		/// still registered. Otherwise it raises the blocker events, pauses, shifts every column up
		/// one row with a gear in the new bottom slot, and unpauses only when ReduceBoard's
		/// animation calls _blockerShowed.
		/// </summary>
		private bool _increaseBlockers(Event evt)
		{
			bool withRemove = false;
			if (_isGamePaused)
			{
				addEventListener(GameEvent.OPEN_FIRST_TIPS_WINDOW, _increaseBlockers);
				return false;
			}

			if (evt != null && hasEventListener(GameEvent.OPEN_FIRST_TIPS_WINDOW, _increaseBlockers))
			{
				withRemove = true;
			}

			dispatchEvent(new MatchGameEvent(GameEvent.BLOCKERS));
			SoundManager.PlaySound("sounds/m3_blockers_snd");
			blockedLevel++;
			dispatchEvent(new MatchGameBlockerShowEvent(blockedLevel));
			pauseGame(true);

			for (int i = 0; i < SIZE; i++)
			{
				// Walking down from the top copies each valid cell's type one row up before that
				// row is overwritten. Going from level 0 to 1, row 0's type moves to row 1 and row
				// 0 becomes a GEAR; gears below the old level stay as they are.
				for (int j = SIZE*2-1; j >= blockedLevel-1; j--)
				{
					if (!IsValidCell(i, j))
						continue;
					_addCell(i, j + 1, field[i][j].Type);
					if (j == blockedLevel-1)
					{
						_addCell(i, j, IMiniGameBoard.TokenType.GEAR);
					}
				}
			}

			_board.ReduceBoard(MusBoxService.Instance.REDUCE_SPEED, _blockerShowed);

			return withRemove;
		}

		/// <summary>
		/// Retests for a finish on the shifted board, then unpauses, which also replays any
		/// deferred increase.
		/// </summary>
		private void _blockerShowed()
		{
			_tryFinishGame();
			_unpauseGame();
			dispatchEvent(new MatchGameEvent(GameEvent.BLOCKERS_FINISH));
		}

		/// <summary>
		/// Lines shorter than three are ignored. The reward entry comes from the initiator's match
		/// type and the line length. Hand matches are reported as they are; automatic ones recentre
		/// the initiator, count toward the combo and may roll a combo cup, and the higher cup by
		/// enum order wins. With no cup every cell bursts in place; otherwise the other cells fly
		/// to the initiator, which becomes the cup.
		/// </summary>
		private void _eraseChecked(List<Match3Cell> list, Match3Cell initiator, bool handMade)
		{
			if (list.Count < 3)
				return;

			_hintRestart();

			//reward for the match.
			MusBoxInfo matchInfo = null;
			var matchCup = IMiniGameBoard.TokenType.NONE;

			//get match type from initiator piece
			string matchType = _getMatchType(initiator.Type);

			if (!string.IsNullOrEmpty(matchType))
			{
				matchInfo = _getMatchInfo(list.Count, matchType);
				if (matchInfo != null)
				{
					// Any positive bigCup in the entry gives GOLD before smallCup is considered.
					matchCup = matchInfo.bigCup > 0 ? IMiniGameBoard.TokenType.GOLD : matchInfo.smallCup > 0 ? IMiniGameBoard.TokenType.SILVER : IMiniGameBoard.TokenType.NONE;
				}
			}

			if (handMade)
			{
				dispatchEvent(new MatchGameOnMatchEvent(GameEvent.HAND_MATCH, matchInfo, initiator.X, initiator.Y));
			}
			else
			{
				initiator = _getInitiator(list, initiator);

				//reward for combo move
				_sumComboJewels += list.Count;
				_regularComboCounter += 1;

				var comboEvent = new MatchGameOnMatchEvent(GameEvent.AUTO_MATCH, matchInfo, initiator.X, initiator.Y);
				var comboCup = IMiniGameBoard.TokenType.NONE;

				var comboInfo = _getComboInfo(_regularComboCounter);
				if (comboInfo != null)
				{
					comboCup = _generateCup(comboInfo.smallCup/100.0, comboInfo.bigCup/100.0);
					// On a tie the combo roll takes over; the comparison follows the TokenType
					// enum order.
					if (comboCup >= matchCup)
					{
						matchCup = comboCup;
					}
					comboEvent.ComboInfo = comboInfo;
				}
				dispatchEvent(comboEvent);
			}

			if ( matchCup == IMiniGameBoard.TokenType.NONE) {
				// The sound follows the type of the first listed cell; a normal hand match gets
				// the speed-match sound, and an automatic normal match gets none here.
				if (list[0].Type == IMiniGameBoard.TokenType.SILVER) {
					SoundManager.PlaySound("sounds/m3_cup1_kill_snd");
				}
				else if (list[0].Type == IMiniGameBoard.TokenType.GOLD) {
					SoundManager.PlaySound("sounds/m3_cup2_kill_snd");
				}
				else if (handMade) {
					SoundManager.PlaySound("sounds/m3_SOUND_SPEED_MATCH_1_CLASS_snd");
				}
				for (int i = 0; i < list.Count; i++)
				{
					PlayBoomAndDestroy(list[i]);
				}
			}
			else
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] != initiator)
					{
						MoveToThenDestroy(list[i], initiator.X, initiator.Y);
					}
				}
				_createBonusItem(matchCup, initiator);
			}
		}

		/// <summary>
		/// The model cell is destroyed at once, while its token, if present, animates toward (toI,
		/// toJ) before being destroyed.
		/// </summary>
		private void MoveToThenDestroy(Match3Cell match3Cell, int toI, int toJ)
		{
			match3Cell.destroy();
			var token = _board.TokenAt(match3Cell.X, match3Cell.Y);
			if (token != null)
			{
				token.MoveToAndDestroy(toI, toJ, MusBoxService.Instance.MOVE_TO_DESTROY_SPEED);
			}
		}

		/// <summary>
		/// The model cell is destroyed at once, and its token, if present, plays its own destroy.
		/// </summary>
		private void PlayBoomAndDestroy(Match3Cell match3Cell)
		{
			match3Cell.destroy();
			var token = _board.TokenAt(match3Cell.X, match3Cell.Y);
			if (token != null)
			{
				token.Destroy();
			}
		}

		/// <summary>
		/// Any cup other than SILVER gets the second creation sound. The initiator cell stays in
		/// its slot and is re-added as the cup, and the field shakes once the token has changed
		/// type.
		/// </summary>
		private void _createBonusItem(IMiniGameBoard.TokenType matchCup, Match3Cell initiator)
		{
			if (matchCup == IMiniGameBoard.TokenType.SILVER)
				SoundManager.PlaySound("sounds/m3_cup1_create_snd");
			else
				SoundManager.PlaySound("sounds/m3_cup2_create_snd");

			initiator.destroy();
			_addCell(initiator.X, initiator.Y, matchCup);
			_board.TokenAt(initiator.X, initiator.Y).ChangeType(matchCup, MusBoxService.Instance.CHANGE_TYPE_SPEED, () => _shakeField(false));
		}

		private void _shakeField(bool hard)
		{
			_board.Shake(false, hard ? MusBoxService.Instance.SHAKE_HARD_SPEED : MusBoxService.Instance.SHAKE_SPEED);
		}

		/// <summary>
		/// One draw against both chances: with 0.1 and 0.05, a draw below 0.1 gives SILVER, from
		/// 0.1 up to 0.15 gives GOLD, and anything higher gives NONE.
		/// </summary>
		private IMiniGameBoard.TokenType _generateCup(double cup1Chance, double cup2Chance)
		{
			double decide = _random.random();
			var res = IMiniGameBoard.TokenType.NONE;
			if (decide < cup2Chance + cup1Chance)
			{
				res = decide < cup1Chance ? IMiniGameBoard.TokenType.SILVER : IMiniGameBoard.TokenType.GOLD;
			}
			return res;
		}

		/// <summary>
		/// Needs an entry whose count equals the counter exactly; a counter beyond the table gets
		/// null and no combo reward.
		/// </summary>
		private MusBoxInfo _getComboInfo(int counter)
		{
			foreach (var info in _comboInfoVector)
			{
				if (info.count == counter)
				{
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// If all cells share X, it returns field[X][minY + count / 2]: Y values 2 to 5 give 2 + 4
		/// / 2 = 4, and 2 to 4 give the middle cell 3. All cells sharing Y works the same way along
		/// X. Mixed shapes keep the given initiator. The start value 100 is just above any index.
		/// </summary>
		private Match3Cell _getInitiator(List<Match3Cell> list, Match3Cell initiator)
		{
			bool horizontal = true;
			bool vertical = true;
			Match3Cell newInitiator = list[0];
			int minX = 100;
			int minY = 100;
			for (int i = 0; i < list.Count; i++)
			{
				if (minX > list[i].X)
					minX = list[i].X;
				if (minY > list[i].Y)
					minY = list[i].Y;
				if (list[i].X != newInitiator.X)
				{
					horizontal = false;
				}
				if (list[i].Y != newInitiator.Y)
				{
					vertical = false;
				}
			}
			if (horizontal)
			{
				return field[newInitiator.X][minY + list.Count / 2];
			}

			if (vertical)
			{
				return field[minX + list.Count / 2][newInitiator.Y];
			}

			return initiator;
		}

		/// <summary>
		/// Lengths above 5 use the entry for 5, so a 7-cell line earns the same as a 5-cell line.
		/// </summary>
		private MusBoxInfo _getMatchInfo(int count, string type)
		{
			if (count > 5)
			{
				count = 5;
			}

			foreach (var info in _matchInfoVector)
			{
				if (info.count == count && type == info.type)
				{
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// The player's own type is checked first, so it reports PLAYER_STYLE even where the switch
		/// would give another style.
		/// </summary>
		private string _getMatchType(IMiniGameBoard.TokenType type)
		{
			string matchType = string.Empty;
			if (type == _playerType)
			{
				return MusBoxInfo.PLAYER_STYLE;
			}

			switch (type)
			{
				case IMiniGameBoard.TokenType.SILVER:
					{
						matchType = MusBoxInfo.SMALL_CUP;
						break;
					}
				case IMiniGameBoard.TokenType.GOLD:
					{
						matchType = MusBoxInfo.BIG_CUP;
						break;
					}
				default:
					{
						matchType = MusBoxInfo.REGULAR;
						break;
					}
			}
			return matchType;
		}

		/// <summary>
		/// Check if graphic token is in action
		/// </summary>
		private bool _isGraphicTokenInAction(IToken token)
		{
			return token != null && token.IsInAction;
		}

		/// <summary>
		/// Checks the horizontal and vertical lines through stone at <c>field[i][j]</c>
		/// </summary>
		/// <param name="i">Stone.x</param>
		/// <param name="j">Stone.y</param>
		/// <returns>All linear-adjacent stones</returns>
		private List<Match3Cell> _checkCell(int i, int j)
		{
			// Out-of-range, invalid or animating cells give an empty list, which callers read as
			// no match.
			if (i < 0 || j < 0 || i >= SIZE || j >= SIZE || !IsValidCell(i, j) || _isGraphicTokenInAction(_board.TokenAt(i, j)))
				return new List<Match3Cell>();

			// The crossing cell appears in both lines, and the IndexOf test keeps one copy of it,
			// so an L made of two three-lines yields 5 cells.
			var all = new List<List<Match3Cell>>();

			all.Add(_checkX(i, j, field[i][j].Type));
			all.Add(_checkY(i, j, field[i][j].Type));

			var temp = new List<Match3Cell>();
			for (int i1 = 0; i1 < all.Count; i1++)
			{
				if (all[i1].Count >= 3)
				{
					for (int j1 = 0; j1 < all[i1].Count; j1++)
					{
						if (temp.IndexOf(all[i1][j1]) == -1)
							temp.Add(all[i1][j1]);
					}
				}
			}

			return temp;
		}

		private List<Match3Cell> _checkX(int iCoord, int jCoord, IMiniGameBoard.TokenType type)
		{
			var res = new List<Match3Cell>();

			// First backs up to the start of the run of valid, same-typed, idle cells, then
			// collects forward until the run breaks or reaches column SIZE. The run always
			// contains the starting cell, which _checkCell has already checked.
			while ((iCoord > 0) && IsValidCell(iCoord-1, jCoord) && (Match3Cell.compareTypes(field[iCoord - 1][jCoord].Type, type)) && !_isGraphicTokenInAction(_board.TokenAt(iCoord - 1, jCoord)))
			{
				iCoord--;
			}
			while ((iCoord < SIZE) && IsValidCell(iCoord, jCoord) && (Match3Cell.compareTypes(field[iCoord][jCoord].Type, type)) && !_isGraphicTokenInAction(_board.TokenAt(iCoord, jCoord)))
			{
				res.Add(field[iCoord][jCoord]);
				iCoord++;
			}

			return res;
		}

		private List<Match3Cell> _checkY(int iCoord, int jCoord, IMiniGameBoard.TokenType type)
		{
			var res = new List<Match3Cell>();
			// Same walk along the column. It stops at row SIZE, so cells in the upper rows never
			// count toward a line.
			while ((jCoord > 0) && IsValidCell(iCoord, jCoord-1) && (Match3Cell.compareTypes(field[iCoord][jCoord - 1].Type, type)) && !_isGraphicTokenInAction(_board.TokenAt(iCoord, jCoord - 1)))
			{
				jCoord--;
			}
			while ((jCoord < SIZE) && IsValidCell(iCoord, jCoord) && (Match3Cell.compareTypes(field[iCoord][jCoord].Type, type)) && !_isGraphicTokenInAction(_board.TokenAt(iCoord, jCoord)))
			{
				res.Add(field[iCoord][jCoord]);
				jCoord++;
			}

			return res;
		}

		private bool _checkHintHelper(int i, int j, IMiniGameBoard.TokenType type)
		{
			// True only for an in-range, valid, ordinary cell whose type matches; GEAR and NONE
			// never take part in a hint.
			if (i < 0 || j < 0 || i >= SIZE || j >= SIZE)
				return false;

			if (!IsValidCell(i, j))
				return false;

			if (field[i][j].Type == IMiniGameBoard.TokenType.GEAR || field[i][j].Type == IMiniGameBoard.TokenType.NONE)
				return false;

			return Match3Cell.compareTypes(field[i][j].Type, type);
		}

		private Match3Cell _checkHint(int iCoord, int jCoord)
		{
			// Returns the neighbour to swap with, or null. Checks run in this order and the first
			// hit wins: a cell between two diagonal matches, a gap before a pair two steps away,
			// then an L-shaped pair. For example, matches at (i+2, j) and (i+3, j) return (i+1,
			// j). Each bounds test sits before the field access in an && chain, so no index leaves
			// the grid.
			if (!IsValidCell(iCoord, jCoord))
				return null;

			if (field[iCoord][jCoord].Type == IMiniGameBoard.TokenType.GEAR || field[iCoord][jCoord].Type == IMiniGameBoard.TokenType.NONE)
				return null;
			var type = field[iCoord][jCoord].Type;

			if (_checkHintHelper(iCoord - 1, jCoord + 1, type) && _checkHintHelper(iCoord - 1, jCoord - 1, type) && Match3Cell.compareTypes(field[iCoord - 1][jCoord + 1].Type, field[iCoord - 1][jCoord - 1].Type)) {
				return field[iCoord - 1][jCoord];
			}
			if (_checkHintHelper(iCoord - 1, jCoord - 1, type) && _checkHintHelper(iCoord + 1, jCoord - 1, type) && Match3Cell.compareTypes(field[iCoord - 1][jCoord - 1].Type, field[iCoord + 1][jCoord - 1].Type)) {
				return field[iCoord][jCoord - 1];
			}
			if (_checkHintHelper(iCoord + 1, jCoord - 1, type) && _checkHintHelper(iCoord + 1, jCoord + 1, type) && Match3Cell.compareTypes(field[iCoord + 1][jCoord - 1].Type, field[iCoord + 1][jCoord + 1].Type)) {
				return field[iCoord + 1][jCoord];
			}
			if (_checkHintHelper(iCoord - 1, jCoord + 1, type) && _checkHintHelper(iCoord + 1, jCoord + 1, type) && Match3Cell.compareTypes(field[iCoord - 1][jCoord + 1].Type, field[iCoord + 1][jCoord + 1].Type)) {
				return field[iCoord][jCoord + 1];
			}

			if (_checkHintHelper(iCoord + 2, jCoord, type) && _checkHintHelper(iCoord + 3, jCoord, type) && Match3Cell.compareTypes(field[iCoord + 2][jCoord].Type, field[iCoord + 3][jCoord].Type)) {
				return field[iCoord + 1][jCoord];
			}
			if (_checkHintHelper(iCoord - 2, jCoord, type) && _checkHintHelper(iCoord - 3, jCoord, type) && Match3Cell.compareTypes(field[iCoord - 2][jCoord].Type, field[iCoord - 3][jCoord].Type)) {
				return field[iCoord - 1][jCoord];
			}
			if (_checkHintHelper(iCoord, jCoord + 2, type) && _checkHintHelper(iCoord, jCoord + 3, type) && Match3Cell.compareTypes(field[iCoord][jCoord + 2].Type, field[iCoord][jCoord + 3].Type)) {
				return field[iCoord][jCoord + 1];
			}
			if (_checkHintHelper(iCoord, jCoord - 2, type) && _checkHintHelper(iCoord, jCoord - 3, type) && Match3Cell.compareTypes(field[iCoord][jCoord - 2].Type, field[iCoord][jCoord - 3].Type)) {
				return field[iCoord][jCoord - 1];
			}

			if ((_checkHintHelper(iCoord + 1, jCoord + 1, type) && _checkHintHelper(iCoord + 2, jCoord + 1, type) && Match3Cell.compareTypes(field[iCoord + 1][jCoord + 1].Type, field[iCoord + 2][jCoord + 1].Type))
			||(_checkHintHelper(iCoord - 1, jCoord + 1, type) && _checkHintHelper(iCoord - 2, jCoord + 1, type) && Match3Cell.compareTypes(field[iCoord - 1][jCoord + 1].Type, field[iCoord - 2][jCoord + 1].Type))) {
				return field[iCoord][jCoord + 1];
			}
			if ((_checkHintHelper(iCoord + 1, jCoord + 1, type) && _checkHintHelper(iCoord + 1, jCoord + 2, type) && Match3Cell.compareTypes(field[iCoord + 1][jCoord + 1].Type, field[iCoord + 1][jCoord + 2].Type))
			||(_checkHintHelper(iCoord + 1, jCoord - 1, type) && _checkHintHelper(iCoord + 1, jCoord - 2, type) && Match3Cell.compareTypes(field[iCoord + 1][jCoord - 1].Type, field[iCoord + 1][jCoord - 2].Type))) {
				return field[iCoord + 1][jCoord];
			}
			if ((_checkHintHelper(iCoord + 1, jCoord - 1, type) && _checkHintHelper(iCoord + 2, jCoord - 1, type) && Match3Cell.compareTypes(field[iCoord + 1][jCoord - 1].Type, field[iCoord + 2][jCoord - 1].Type))
			||(_checkHintHelper(iCoord - 1, jCoord - 1, type) && _checkHintHelper(iCoord - 2, jCoord - 1, type) && Match3Cell.compareTypes(field[iCoord - 1][jCoord - 1].Type, field[iCoord - 2][jCoord - 1].Type))) {
				return field[iCoord][jCoord - 1];
			}
			if ((_checkHintHelper(iCoord - 1, jCoord - 1, type) && _checkHintHelper(iCoord - 1, jCoord - 2, type) && Match3Cell.compareTypes(field[iCoord - 1][jCoord - 1].Type, field[iCoord - 1][jCoord - 2].Type))
			||(_checkHintHelper(iCoord - 1, jCoord + 1, type) && _checkHintHelper(iCoord - 1, jCoord + 2, type) && Match3Cell.compareTypes(field[iCoord - 1][jCoord + 1].Type, field[iCoord - 1][jCoord + 2].Type))) {
				return field[iCoord - 1][jCoord];
			}

			return null;
		}

		#region IEventDispatcher implementation

		/// <summary>
		/// Zero until the first listener creates the dispatcher.
		/// </summary>
		public int handlersNumber { get { return null != _eventDispatcher? _eventDispatcher.handlersNumber : 0; } }

		public void addEventListener(GameEvent gameEvent, EventDispatcher.dispatchHandlerDelegate handler)
		{
			// Created on first use; the constructor's listener registration does this, so
			// dispatchEvent works from then on.
			if (null == _eventDispatcher)
				_eventDispatcher = new EventDispatcher(this);
			_eventDispatcher.addEventListener(gameEvent, handler);
		}

		public void removeEventListener(GameEvent gameEvent, EventDispatcher.dispatchHandlerDelegate handler)
		{
			if (null != _eventDispatcher)
				_eventDispatcher.removeEventListener(gameEvent, handler);
		}

		public bool hasEventListener (GameEvent gameEvent, EventDispatcher.dispatchHandlerDelegate handler){
			if (null != _eventDispatcher)
				return _eventDispatcher.hasEventListener(gameEvent, handler);
			return false;
		}

		public bool hasEventListeners(GameEvent gameEvent)
		{
			if (null != _eventDispatcher)
				return _eventDispatcher.hasEventListeners (gameEvent);
			return false;
		}

		public void clearHandlers()
		{
			if (null != _eventDispatcher)
				_eventDispatcher.clearHandlers ();
		}

		public void clearHandlers(GameEvent gameEvent)
		{
			if (null != _eventDispatcher)
				_eventDispatcher.clearHandlers (gameEvent);
		}

		public void dispatchEvent(Event evt)
		{
			// Without a dispatcher the event is dropped silently.
			if (null != _eventDispatcher)
				_eventDispatcher.dispatchEvent(evt);
		}

		public void setDispatcherDebugInfo(string info)
		{
		}

		#endregion

		private EventDispatcher _eventDispatcher;

		public void TrySwap(int fromI, int fromJ, int toI, int toJ)
		{
			// _change swaps the cells first, and _tryToMove then decides in the swap callback
			// whether the swap stays.
			var from = field[fromI][fromJ];
			var to = field[toI][toJ];
			_change(to, from, () => _tryToMove(to, from));
		}

		public void pushToHistory(int[] entry)
		{
			// Appends a caller-built entry unchanged.
			gameHistory.Add(entry);
		}

		/// <summary>
		/// While set, _findAndShowHint skips its sparkle waves.
		/// </summary>
		bool _lessStoneBlinking;

		public void StopHighlightColor()
		{
			// Dequeues the blink delegate and clears the highlight on every visible valid token.
			_lessStoneBlinking = false;
			if (_blinkFunc != null)
			{
				ContinuousInvoke.Dequeue(_blinkFunc);
				_blinkFunc = null;
			}
			_highlightCells(false);
		}

		/// <summary>
		/// Kept so StopHighlightColor can remove exactly this delegate from ContinuousInvoke.
		/// </summary>
		private Func<bool> _blinkFunc;

		public void StartHighlightColor(MusboxSpecialButtonWidget button)
		{
			// Starts from the player's type and steps to the next type that has visible cells; it
			// relies on at least one such cell existing. Every LESS_STONE_BLINK_COUNTER calls the
			// highlight toggles and the button's progress bar follows it. Every switch to off ends
			// a cycle, and after LESS_STONE_BLINK_CYCLES cycles the blink moves on to the next
			// type present.
			StopHighlightColor();
			_lessStoneBlinking = true;
			var currType = _playerType;
			var _arr = _gerCellsOfType(currType);
			while (_arr.Count == 0)
			{
				currType = _getNextType(currType);
				_arr = _gerCellsOfType(currType);
			}
			int counter = 0;
			int cycles = 0;
			bool highlighted = false;
			_blinkFunc = () =>
			{
				counter++;
				if (counter == MusBoxService.Instance.LESS_STONE_BLINK_COUNTER)
				{
					counter = 0;
					highlighted = !highlighted;
					if (!highlighted)
					{
						cycles++;
					}
					button.SetState(ButtonWidget.State.Normal, true);
					button.AnimationProgressBar.SetProgress(highlighted? 1f: 0f);
					_highlightCells(_arr, highlighted);
					if (cycles == MusBoxService.Instance.LESS_STONE_BLINK_CYCLES)
					{
						cycles = 0;
						currType = _getNextType(currType);
						_arr = _gerCellsOfType(currType);
						while (_arr.Count == 0)
						{
							currType = _getNextType(currType);
							_arr = _gerCellsOfType(currType);
						}
					}
				}
				return true;
			};
			ContinuousInvoke.Enqueue(_blinkFunc);
		}

		/// <summary>
		/// Tokens missing from the board are skipped.
		/// </summary>
		private void _highlightCells(List<Match3Cell> _arr, bool highlighted)
		{
			for (int i = 0; i < _arr.Count; i++)
			{
				var token = _board.TokenAt(_arr[i].X, _arr[i].Y);
				if (token != null)
					token.Highlighted = highlighted;
			}
		}

		private IMiniGameBoard.TokenType _getNextType(IMiniGameBoard.TokenType type)
		{
			// Value 4 wraps to the value right after NONE, and any other value steps up by one.
			return (int) type + 1 == 5? (IMiniGameBoard.TokenType.NONE + 1): (type + 1);
		}

		private System.Collections.Generic.List<Match3Cell> _gerCellsOfType(IMiniGameBoard.TokenType type)
		{
			// Only visible, valid cells of the type are returned.
			var _arr = new System.Collections.Generic.List<Match3Cell>();
			for (int i = 0; i < SIZE; i++)
			{
				for (int j = 0; j < SIZE; j++)
				{
					if (IsValidCell(i, j) && Match3Cell.compareTypes(field[i][j].Type, type))
					{
						_arr.Add(field[i][j]);
					}
				}
			}
			return _arr;
		}

		private void _highlightCells(bool highlight)
		{
			for (int i = 0; i < SIZE; i++)
			{
				for (int j = 0; j < SIZE; j++)
				{
					if (IsValidCell(i, j))
					{
						var token = _board.TokenAt(field[i][j].X, field[i][j].Y);
						if (token != null)
							token.Highlighted = highlight;
					}
				}
			}
		}

		/// <summary>
		/// Null counts as invalid.
		/// </summary>
		public static bool IsValidCell(Match3Cell cell) {
			return (cell != null) && cell.IsValid;
		}

		/// <summary>
		/// Indices are not range-checked here; a null field counts as invalid.
		/// </summary>
		public bool IsValidCell(int i, int j) {
			return field != null && IsValidCell(field[i][j]);
		}
	}
}
