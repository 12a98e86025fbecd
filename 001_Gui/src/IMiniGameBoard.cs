/*
 * Runs a match-three mini-game board of eight columns. The abstract class is the public surface; a
 * private nested implementation keeps a grid of tokens. Each token is a pooled animation parented
 * under a cell symbol of the board animation. Construct must run first: it builds the animation
 * pools and the board animation, and the other public methods do nothing or return false until
 * then. Tokens get into the grid in two ways: AddToken places one at once or queues a type per
 * column, and FallDown compacts columns and spawns queued types. ReduceBoard pushes rows up under
 * a new gear row, and DestroyBoard drops every token. Update ticks all tokens each frame and runs
 * deferred callbacks once no tween is running, while custom easing equations shape every fall,
 * shake and settle.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using TweenEngine;

using Gui;
using Animations;
using Geom2d;
using Logic;
using Match3;

/// <summary>
/// Базовый класс для игрового поля и его элементов
/// </summary>
public abstract class IMiniGameBoard : AnimationObject
{
	/// <summary>
	/// EMPTY is another name for NONE (0). The six colours take values 1 to 6 and GEAR takes 7.
	/// TokenAnimsPool sizes its pool array as GEAR + 1 = 8 and indexes it by these values, so their
	/// order matters.
	/// </summary>
	public enum TokenType { NONE = 0,  YELOW, RED, BLUE, VIOLET, SILVER, GOLD, GEAR, EMPTY = NONE };
	
	/// <summary>
	/// These values index the three bubble animation types in BubblesPool and the three per-type
	/// lists in ScoreTextPool, so they must stay 0, 1 and 2.
	/// </summary>
	public enum ScoreTextType { COINS = 0, FURY, SUPERSCORE };

	/// <summary>
	/// With dbgMode set, the board registers itself with the animation presenter. FallDown also
	/// spawns random colours when a column queue is empty.
	/// </summary>
	public static IMiniGameBoard Instantiate(bool dbgMode) { return new MiniGameBoard(dbgMode); }
	
	/// <summary>
	/// When showBoardCells is false, the cell backdrop symbols of the board animation are hidden.
	/// </summary>
	public abstract bool Construct(bool showBoardCells);
	
	/// <summary>
	/// Queues a token type for column x. FallDown spawns queued types front first; this call places
	/// nothing on the board.
	/// </summary>
	public abstract void AddToken (int x, TokenType type);
	/// <summary>
	/// Places a token at cell (x, y) at once, without animation. It returns false when the board is
	/// busy or the cell is taken.
	/// </summary>
	public abstract bool AddToken (int x, int y, TokenType type);
	/// <summary>
	/// Reports only the board-level busy flag. IsAnythingInAction also asks every token.
	/// </summary>
	public abstract bool IsInAction { get; }
	
	public abstract bool IsAnythingInAction { get; }
	
	/// <summary>
	/// Pushes all rows up by one and inserts a row of gears; onFinish runs when the gears settle.
	/// </summary>
	public abstract void ReduceBoard(float time, Action onFinish);
	public abstract bool DestroyBoard(float gravity, Action onFinish);
	/// <summary>
	/// Collapses gaps in each column and spawns queued tokens; onFinish runs after the last tween,
	/// and only when some tween was started.
	/// </summary>
	public abstract bool FallDown(float gravity, float dropDownDelay, Action onFinish = null);
	/// <summary>
	/// Number of gear rows inserted by ReduceBoard since the last DestroyBoard.
	/// </summary>
	public abstract int ReductionLevel { get; }
	
	/// <summary>
	/// Returns the token stored at (x, y), or null for an empty cell or a deconstructed board.
	/// </summary>
	public abstract IToken TokenAt (int x, int y);
	
	/// <summary>
	/// Spawns a floating "+N" text at the cell and four bubbles that spiral to a fixed target for
	/// the given score type.
	/// </summary>
	public abstract bool EmitText(int x, int y, ScoreTextType type, int numberToEmit);
	public abstract bool ShowSplash(string text, bool isCombo);
	
	public abstract void UnselectAll();
	/// <summary>
	/// Shakes every idle token above the gear rows along one axis for the given time.
	/// </summary>
	public abstract void Shake(bool bVertical, float time, Action onFinish = null);
	
	public abstract void SparkleWave();
	
	/// <summary>
	/// Shows an arrow between two adjacent occupied cells.
	/// </summary>
	public abstract void ShowHint(int x1, int y1, int x2, int y2);
	
	/// <summary>
	/// Cells are indexed mTable[x][y], with y = 0 the row that tokens fall toward and higher y the
	/// row they are spawned into. Gear rows fill y = 0 upward, and index SIZE is an overflow row
	/// that holds tokens pushed out by ReduceBoard.
	/// </summary>
	private class MiniGameBoard : IMiniGameBoard
	{
		/// <summary>
		/// Each column gets SIZE + 1 slots, so the overflow row exists alongside the eight playable
		/// rows.
		/// </summary>
		private const int SIZE = 8;
		/// <summary>
		/// EmitText compares tween callback event types against this value to update the bubble
		/// spiral on each tween step.
		/// </summary>
		private const int TWEEN_UPDATE_EVENT = 1024;
		
		/// <summary>
		/// Allocated in the constructor and again in Construct, and set to null by Deconstruct.
		/// Token.Attach and LogicDeattach write entries through TokenTable.
		/// </summary>
		private Token[][] mTable;
		/// <summary>
		/// Callbacks deferred until the board is idle. DestroyBoard stores a re-call of itself here
		/// when tweens are still running, and Update consumes it.
		/// </summary>
		private Action mOnFinishAllActions = null;
		
		TokenAnimsPool mTokenAnimsPool;
		SparklesPool mSparklesPool;
		BubblesPool mBubblesPool;
		ComboTextPool mComboTextPool;
		ScoreTextPool mScoreTextPool;
		
		/// <summary>
		/// Board-level busy flag. ReduceBoard and DestroyBoard set it and clear it from their final
		/// tween callback. While it is set, every attached token reports IsInAction as true.
		/// </summary>
		bool mIsInAction = false;
		
		/// <summary>
		/// Rows 0 up to this value minus one hold gears. ReduceBoard spawns the next gear row at
		/// this index, Shake starts from it, and DestroyBoard resets it to 0.
		/// </summary>
		int mReductionSize = 0;
		
		/// <summary>
		/// Stays empty until Construct sets 20 by 20. Every pixel offset in the board is a multiple
		/// of this size.
		/// </summary>
		Geom2d.Size mTokenSize = Geom2d.Size.Empty;
		
		/// <summary>
		/// One FIFO queue per column. AddToken appends to it and FallDown removes from the front.
		/// ReduceBoard puts overflow tokens back at the front, so they are the first to fall in
		/// again.
		/// </summary>
		private LinkedList<TokenType>[] mTokensQueues = new LinkedList<TokenType>[SIZE];
		
		public MiniGameBoard() : this(false) {  }
		
		/// <summary>
		/// Only allocates the empty table and the queues. Pools and animations appear in Construct,
		/// and the board is not usable before that call.
		/// </summary>
		public MiniGameBoard(bool debugMode)
		{
			mTable = new Token[SIZE][];
			for (int i = 0; i < SIZE; ++i)
			{
				mTable[i] = new Token[SIZE+1];
				for (int j = 0; j < SIZE+1; ++j)
				{
					mTable[i][j] = null;
				}
			}
			
			for (int i = 0; i < SIZE; ++i) mTokensQueues[i] = new LinkedList<TokenType>();
			
			mInDebugMode = debugMode;
			if (mInDebugMode) AddToAnimationPresenter();
		}
		
		public override void Update()
		{
			// Deferred callbacks wait until the board is constructed and fully idle. The field is
			// cleared after it is invoked.
			if (mOnFinishAllActions != null)
			{
				if (IsConstructed)
				{
					if (!IsAnythingInAction)
					{
						mOnFinishAllActions();
						mOnFinishAllActions = null;
					}
				}
				else
				{
					// A board that is no longer constructed drops its pending callbacks without
					// running them.
					mOnFinishAllActions = null;
				}
			}
			
			// Ticks every cell, the overflow row included, so that each token can count down to
			// its sparkle.
			if (mTable != null)
			for (int i = 0; i < SIZE; ++i)
			{
				for (int j = 0; j < SIZE+1; ++j)
				{
					if (mTable[i][j] != null) mTable[i][j].Tick();
				}
			}
			
			base.Update();
		}
		
		private CAnimation Board { get { return mAnimation; } }
		private Token[][] TokenTable { get { return mTable; } }

		public Geom2d.Size TokenSize { get { return mTokenSize; } }
		/// <summary>
		/// Combines the board flag with each token's own state and stops scanning at the first busy
		/// token. Tokens already logically detached by Destroy or MoveToAndDestroy are no longer in
		/// the table, so their fading animations do not hold the board busy.
		/// </summary>
		public override bool IsAnythingInAction
		{
			get
			{
				bool isInAction = mIsInAction;
				
				if (!isInAction && mTable != null)
				{
					for (int i = 0; i < SIZE && !isInAction; ++i)
					{
						for (int j = 0; j < SIZE+1 && !isInAction; ++j)
						{
							if (mTable[i][j] != null)
							{
								isInAction = mTable[i][j].IsInAction;
							}
						}
					}
				}
				return isInAction;
			}
		}
		
		/// <summary>
		/// Any previous construction is torn down first. The table is rebuilt when Deconstruct has
		/// set it to null, and the pools are created with their prefilled animations. The token
		/// pool prefills 25 animations per colour and 64 gears; 64 is SIZE * SIZE, the number of
		/// gears on the board after eight reductions.
		/// </summary>
		public override bool Construct(bool showBoardCells)
		{
			if (IsConstructed) Deconstruct();
			
			if (mTable == null)
			{
				mTable = new Token[SIZE][];
				for (int i = 0; i < SIZE; ++i) mTable[i] = new Token[SIZE+1];
			}
			
			mTokenAnimsPool = new TokenAnimsPool();
			mSparklesPool = new SparklesPool(30);
			mBubblesPool = new BubblesPool(5);
			mComboTextPool = new ComboTextPool();
			mScoreTextPool = new ScoreTextPool();
			
			// The board animation holds the cell symbols named "_" plus column plus row, which
			// Token.Attach looks up.
			mAnimation = AniManager.Instantiate("minigame_table");
			
			// At depth 2, symbols whose parent name starts with "_" are the children of cell
			// symbols and get hidden. Returning true keeps the traversal going.
			if (!showBoardCells) mAnimation.DoAction( (ISymbol s, int depth) => 
				{ 
					if (depth == 2 && s.Parent.Name.StartsWith("_")) s.Visible = false; 
					return true; 
				},  TraverseType.OnlyMainNodes);
			
			// 20 by 20 matches the 20-unit square that RefreshTokenAnim scales every token
			// animation into.
			mTokenSize = new Geom2d.Size(20.0f, 20.0f);
			
			mIsInAction = false;
			OnConstructed();
			return true;
		}
		
		/// <summary>
		/// Clears every token so its animation goes back to the pool before the pools themselves
		/// are cleared. Once cleared, the pools destroy animations instead of caching them. The
		/// shared selector and the hint arrow are released too.
		/// </summary>
		public override bool Deconstruct()
		{
			if (!IsConstructed) return false;
			for (int i = 0; i < SIZE; ++i)
			{
				for (int j = 0; j < SIZE+1; ++j)
				{
					if (mTable[i][j] != null)
					{
						mTable[i][j].Clear();
						mTable[i][j] = null;
					}
				}
			}
			mTable = null;
			
			mTokenAnimsPool.Clear();
			mSparklesPool.Clear();
			mBubblesPool.Clear();
			
			mComboTextPool.Clear();
			mScoreTextPool.Clear();
			if (mSelector != null)
			{
				mSelector.Clear();
				mSelector = null;
			}
			if (mHintAnim != null)
			{
				mHintAnim.Clear();
				mHintAnim = null;
			}
			
			return base.Deconstruct();
		}
		
		/// <summary>
		/// x must be in 0 to 7, or the queue array index throws. Calls made before Construct are
		/// ignored.
		/// </summary>
		public override void AddToken(int x, TokenType type)
		{
			if (IsConstructed) mTokensQueues[x].AddLast(type);
		}
		
		/// <summary>
		/// Token.Attach writes the new token into mTable, so the cell counts as taken from then on.
		/// </summary>
		public override bool AddToken(int x, int y, TokenType type)
		{
			if (IsConstructed && !mIsInAction && TokenAt(x, y) == null)
			{
				Token token = new Token( this, mTokenAnimsPool, mSparklesPool, type);
				
				token.Attach(x, y);
				return true;
			}
			return false;
		}
		
		public override bool IsInAction
		{
			get { return mIsInAction; }
		}
		
		/// <summary>
		/// The call silently does nothing, and onFinish never runs, unless the board is
		/// constructed, has fewer than eight gear rows and nothing is animating.
		/// </summary>
		public override void ReduceBoard(float time, Action onFinish)
		{
			if (IsConstructed && mReductionSize < SIZE)
			{
				bool isInAction = IsAnythingInAction;
				
				if (!isInAction)
				{
					float fullTime = time;
					// One easing instance is shared by every row shift and every gear rise in this
					// call.
					TweenEquation eq = new ShakyEndEq();
					
					{
						// Rows are walked from the highest index down, so each row j + 1 is
						// emptied before row j moves into it. MoveToEx refuses occupied targets,
						// so any other order would leave tokens in place. Row 7 moves into the
						// overflow row 8. For example, with mReductionSize 2, rows 7 to 2 shift to
						// 8 to 3 and free row 2 for the gears.
						for (int j = SIZE-1; j >= mReductionSize; --j)
						{
							for (int i = 0; i < SIZE; ++i)
							{
								if (mTable[i][j] != null)
								{
									mTable[i][j].MoveToEx(i, j + 1, fullTime, 0.0f, eq, null);
								}
							}
						}
					}

					// теперь рождаем шестеренки
					int finished = 0;
					
					{
						// One gear per column goes into the row that was just vacated. Each starts
						// one token height off on Y and tweens to its cell with the same easing
						// and time as the shifted tokens.
						for (int i = 0; i < SIZE; ++i)
						{
							Token token = new Token( this, mTokenAnimsPool, mSparklesPool, TokenType.GEAR);
							token.Attach(i, mReductionSize);
							token.PlayGear(true);
							
							// Only the gear tweens are counted. The shifted tokens run for the
							// same time and are not awaited separately.
							token.DoMove(new Geom2d.Vector(0.0f, mTokenSize.height), Geom2d.Vector.Zero, TweenTransformAccessor.CoordinateToChange.Y, fullTime, 0.0f, eq,
									     (IToken tk) =>
									     	{
									     		(tk as Token).PlayGear(false);
									     		// When the eighth gear finishes, overflow tokens are
									     		// returned to their column queues and cleared, which
									     		// frees row 8. Then the busy flag drops and onFinish
									     		// runs.
									     		++finished;
									     		if (finished == SIZE)
									     		{
										     		if (mTable != null) for (int j = 0; j < SIZE; ++j) // фишки, выдавленные в 8 строку (еще не активную), возвращаем в очередь
														{
															if (mTable[j][SIZE] != null)
															{
																mTokensQueues[j].AddFirst(mTable[j][SIZE].Type);
																mTable[j][SIZE].Clear();
															}
														}
										     			
										     			mIsInAction = false;
										     			if (onFinish != null) onFinish();
									     		}
									     	});
						}
					}
				
					// The counter is raised and the flag set right after scheduling. The gear
					// callbacks therefore see the new values, while the gears above were placed at
					// the old index.
					++mReductionSize;
					mIsInAction = true;
				}
			}
		}
		
		/// <summary>
		/// Compute(t) = sin((t * 1.25 / 3 - 0.25) * 2π) * (1 - √t)^0.6 + 1. It gives 0 at t = 0
		/// because sin(-π/2) = -1, about 0.48 at t = 0.25, a small overshoot to about 1.027 at t =
		/// 0.8, and exactly 1 at t = 1 because the damping factor reaches 0.
		/// </summary>
		private class ShakyEndEq : TweenEquation
		{
			public ShakyEndEq()
			{
				
			}

			public override float Compute(float t)
			{
				return Mathf.Sin((t * 1.25f / 3.0f - 0.25f) * 2.0f* (float)Mathf.PI) *Mathf.Pow(1.0f -Mathf.Pow(t, 0.5f), 0.6f) + 1.0f;
			}
			
			public override bool IsValueOf(string str)
			{
				return str == "SHAKYEND";
			}
			
			public override string ToString()
			{
				return "SHAKYEND";
			}
		}
		
		public override bool DestroyBoard(float gravity, Action onFinish)
		{
			if (IsConstructed)
			{
				bool isInAction = IsAnythingInAction;
				// While anything is still moving, a re-call with the same arguments is chained
				// onto the deferred callbacks, and this call returns false. Update runs the
				// re-call once the board is idle.
				if (isInAction)
				{
					{
						float grav = gravity;
						Action onFin = onFinish;
						Action act = () => { DestroyBoard(grav, onFin); };

						if (mOnFinishAllActions != null)
						{
							mOnFinishAllActions += act;
						}
						else
						{
							mOnFinishAllActions = act;
						}
					}
				}
				else
				{
					// Row index stops below SIZE, so tokens parked in the overflow row are not
					// dropped.
					mIsInAction = true;
					
					float	g = gravity;
					int 	tasks = 0;
					// The equations are freed here by the last callback, because DoTemporalMove
					// returns only ShakerEq instances to their pool.
					List<FallDownEq> 	eqList 	= ListPool<FallDownEq>.Instance.Allocate();
					
					for (int i = 0; i < SIZE; ++i)
					{
						for (int j = 0; j < SIZE; ++j)
						{
							if (mTable[i][j] != null)
							{
								++tasks;
								// Each token falls ten token heights (200 units at size 20) with a
								// random initial velocity in (-100, 0]. A negative start makes the
								// token rise briefly before it falls. For example, with gravity
								// 1000 and v0 = -50: √(2500 + 400000) ≈ 634.4, so the fall takes
								// (50 + 634.4) / 1000 ≈ 0.684, and FullTime is about 0.884.
								FallDownEq eq = ObjectsPool<FallDownEq>.Instance.Allocate().Init( g, 10.0f*mTokenSize.height, -UnityEngine.Random.value*100.0f, 0.0f);
								eqList.Add(eq);
								
								float period = eq.FullTime;
								// Any leftover shake offset in Transform2 is zeroed so that the
								// temporal move starts from the resting cell.
								mTable[i][j].PositionAdjust = Geom2d.Vector.Zero;
								mTable[i][j].DoTemporalMove(new Geom2d.Vector(0.0f, 10.0f*mTokenSize.height),  TweenTransformAccessor.CoordinateToChange.Y, eq,  0.0f, period,
								                   (IToken tk) => 
								                   	{
								     					(tk as Token).Clear(); 
								                   		if (--tasks == 0)
								                   		{
								                   			mIsInAction = false;
								                   			mReductionSize = 0;
								                   			if (onFinish != null) onFinish();
								                   			
								                   			// Runs once, from the last finished token: the board
								                   			// resets to zero gear rows, the caller is notified,
								                   			// and the pooled equations and the list are
								                   			// returned.
								                   			for (int k = 0, n = eqList.Count; k < n; ++k)
								                   				ObjectsPool<FallDownEq>.Instance.Free(eqList[k]);
								                   			ListPool<FallDownEq>.Instance.Free(ref eqList);
								                   		}
								                    });
								
								// The sideways drift of ±50 units uses the same period and has no
								// callback, so only the vertical tween counts toward tasks.
								mTable[i][j].DoTemporalMove(new Geom2d.Vector( (UnityEngine.Random.value-0.5f)*100.0f, 0.0f), 
								                            TweenTransformAccessor.CoordinateToChange.X, 
								                            TweenEngine.Equations.Linear.INOUT, 
								                            0.0f, period, null);
							}
						}
					}

					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// The method compacts each column toward row 0 and then fills the vacated top cells.
		/// Example column, rows 0 to 7: [A, -, B, -, C, D, -, -]. B moves to row 1, C to row 2 and
		/// D to row 3. Then four new tokens are attached at rows 4 to 7 and each drops in from four
		/// token heights above. Gears are non-null cells, so they stay put, and the overflow row is
		/// not scanned.
		/// </summary>
		public override bool FallDown(float gravity, float dropDownDelay, Action onFinish)
		{
			if (IsConstructed)
			{
				bool isInAction = IsAnythingInAction;
				
				if (!isInAction)
				{
					float go = gravity;
					int tasks = 0;
					
					// Shared countdown: the caller's onFinish fires when the last tween started by
					// this call completes.
					Action<IToken> onTokenMoveFinish = (IToken tk) =>
					{
						if (--tasks == 0)
						{
				   			if (onFinish != null) onFinish();
				   		}
					};
					
					for (int i = 0; i < SIZE; ++i)
					{
						int dropDownIndex = 0;
						int spaces = 0;
						for (int j = 0; j < SIZE; ++j)
						{
							if (mTable[i][j] == null) ++spaces;
							else
							if (spaces > 0)
							{
								// The shake power is 0 when there is no drop delay. Otherwise it
								// is 1/n, with n counting the moved and spawned tokens in this
								// column, so the first gets 1, the next 1/2, then 1/3, and later
								// tokens bounce less.
								float offs = (dropDownDelay < 1e-5f)? 0.0f : 1.0f / ++dropDownIndex; 
								// The fall height is the current gap count, so a token falls
								// exactly as many rows as it moves.
								FallDownEq eq = ObjectsPool<FallDownEq>.Instance.Allocate().Init(go, spaces * mTokenSize.height, 0.0f, offs);
								float period = eq.FullTime;
								++tasks;
								// DoMove returns this FallDownEq to its pool when the tween
								// completes.
								mTable[i][j].MoveToEx(i, j - spaces, period, 0.0f, eq, onTokenMoveFinish);
							}
						}
						
						// на данном этапе все пустоты сформировались в самом верху
						for (int j = 0; j < spaces; ++j)
						{
							// With an empty queue outside debug mode, the type stays NONE, no
							// token is born, and the cell stays empty.
							TokenType type = TokenType.NONE;
							if (mTokensQueues[i].Count > 0)
							{
								type = mTokensQueues[i].First.Value;
								mTokensQueues[i].RemoveFirst();
							}
							else
							if (mInDebugMode)
							{
								// Range(0, 6) on ints yields 0 to 5, so the result spans YELOW (1)
								// to GOLD (6).
								type = (TokenType)((int)TokenType.YELOW + UnityEngine.Random.Range(0, 6));
							}
							
							// рождаем фишку
							if (type != TokenType.NONE)
							{
								// The token is logically in its final cell at once, in row SIZE -
								// (spaces - j): with spaces = 4 that is rows 4, 5, 6 and 7. Only
								// its drawing starts offset and falls, staggered by j *
								// dropDownDelay.
								Token bornToken = new Token( this, mTokenAnimsPool, mSparklesPool, type);
								// сразу посадим в ячейку, 
								bornToken.Attach(i, SIZE - (spaces-j));
								
								float offs = (dropDownDelay < 1e-5f)? 0.0f : 1.0f / ++dropDownIndex;
								FallDownEq eq = ObjectsPool<FallDownEq>.Instance.Allocate().Init(go, spaces * mTokenSize.height, 0.0f, offs);
								float time = eq.FullTime;
								Geom2d.Vector startPos = new Geom2d.Vector(0.0f, -mTokenSize.height * spaces);
								++tasks;
								bornToken.DoMove(startPos, Geom2d.Vector.Zero, TweenTransformAccessor.CoordinateToChange.Y, time, j * dropDownDelay, eq, onTokenMoveFinish);
							}
						}
					}
					
					// Returns false when nothing needed to move or spawn; onFinish is then never
					// called, so callers must handle the false result themselves.
					return tasks > 0;
				}
			}
			return false;
		}
		
		public override int ReductionLevel { get { return mReductionSize; } }
		
		/// <summary>
		/// There is no bounds check: x must be in 0 to 7 and y in 0 to 8.
		/// </summary>
		public override IToken TokenAt (int x, int y)
		{
			return (mTable != null)? mTable[x][y] : null;
		}
		
	#region visual effects
		#region animations pool
		/// <summary>
		/// Keeps one LIFO free list of animations per type index. Names are computed once in the
		/// constructor through the virtual AnimationName, which runs the subclass override before
		/// the subclass constructor body, so overrides must not depend on subclass fields. Free
		/// routes an animation back by matching its Name.
		/// </summary>
		private abstract class AnimsPool
		{
			protected List<CAnimation>[]	mPools;
			protected string[]	mAniNames;
			protected int 		mTypesNumber;
			protected bool 		mIsActive = false;
			
			protected AnimsPool(int typesNumber)
			{
				mTypesNumber = typesNumber;
				mPools = new List<CAnimation>[typesNumber];
				for (int i = 0; i < typesNumber; ++i) mPools[i] = new List<CAnimation>();
				
				mAniNames = new string[mTypesNumber];
				for (int i = 0; i < mTypesNumber; ++i) mAniNames[i] = AnimationName(i);
			}
			
			/// <summary>
			/// Prefills every type with size animations and marks the pool active, so that Free
			/// caches animations instead of destroying them.
			/// </summary>
			protected void Init(int size)
			{
				for (int i = 0; i < mTypesNumber; ++i) InitId(i, size);
				mIsActive = true;
			}
			
			protected void InitId(int id, int size)
			{
				for (int j = 0; j < size; ++j)
				{
					mPools[id].Add(CreateAnim(mAniNames[id]));
				}
			}
			
			protected abstract string AnimationName(int typeId);
			
			protected virtual CAnimation CreateAnim(string animName)
			{
				return AniManager.Instantiate(animName);
			}
			
			/// <summary>
			/// Pops the most recently freed animation, or creates a new one when the list is empty.
			/// Either way it is reset, with speed 1 when autoplay is set and 0 otherwise.
			/// </summary>
			public virtual CAnimation Get(int typeId, bool autoplay)
			{
				CAnimation resAnim = null;
				
				int size = mPools[typeId].Count;
				if (size > 0)
				{
					resAnim = mPools[typeId][size-1];
					mPools[typeId].RemoveAt(size-1);
				}
				else
				{
					resAnim = CreateAnim(mAniNames[typeId]);
				}
				
				resAnim.ResetAndSetSpeed((sbyte)(autoplay? 1 : 0));
				return resAnim;
			}
			
			public virtual void Free(CAnimation anim)
			{
				if (anim != null)
				{
					// An animation with an operation still in progress is freed again once that
					// operation finishes. An inactive pool, one that has been cleared, destroys
					// the animation instead of caching it.
					if (anim.ActiveOperation != null && anim.ActiveOperation.Progress == OperationQuery.ProgressState.INPROGRESS)
					{
						anim.ActiveOperation.WaitForFinish( ()=>
							{
								Free(anim);
							});
					}
					else
					if (mIsActive) 
						for (int i = 0; i < mTypesNumber; ++i)
						{
							if (mAniNames[i] == anim.Name) 
							{
								mPools[i].Add(anim);
								break;
							}
						}
					else
					{
						anim.Clear();
					}
				}
			}
			
			/// <summary>
			/// Destroys every cached animation. Animations freed after this are cleared instead of
			/// pooled.
			/// </summary>
			public virtual void Clear()
			{
				for (int i = 0; i < mTypesNumber; ++i)
				{
					for (int j = 0, n = mPools[i].Count; j < n; ++j) if(mPools[i][j] != null)
					{
						mPools[i][j].Clear();
						mPools[i][j] = null;
					}
					mPools[i].Clear();
				}
				mIsActive = false;
			}
		}
		
		/// <summary>
		/// Two blink variants; Token.BeginSparkle picks one at random per sparkle.
		/// </summary>
		private class SparklesPool : AnimsPool
		{
			public SparklesPool(int size) : base(2)
			{
				Init(size);
			}
			
			protected override string AnimationName(int typeId)
			{
				return (typeId == 0)? "minigame_blick1" : "minigame_blick2"; 
			}
		}
		
		/// <summary>
		/// Type indices follow ScoreTextType, so the default branch is reached only for indices
		/// outside 0 to 2.
		/// </summary>
		private class BubblesPool : AnimsPool
		{
			public BubblesPool(int size) : base(3)
			{
				Init(size);
			}
			
			protected override string AnimationName(int typeId)
			{
				switch (typeId)
				{
				case (int)MiniGameBoard.ScoreTextType.COINS: 		return "minigame_target_coins";
				case (int)MiniGameBoard.ScoreTextType.FURY:			return "minigame_target_fury";
				case (int)MiniGameBoard.ScoreTextType.SUPERSCORE:	return "minigame_target_prize";

				default: return "empty_shape";
				}
			}
		}

		/// <summary>
		/// Prefills 1 animation for NONE, 64 for GEAR and 25 for each of the six colours, 215 in
		/// all. It sets the active flag itself instead of calling Init, because the counts differ
		/// per type.
		/// </summary>
		private class TokenAnimsPool : AnimsPool
		{
			public TokenAnimsPool() : base((int)TokenType.GEAR + 1)
			{
				for (TokenType type = 0; type <= TokenType.GEAR; ++ type)
				{
					switch (type)
					{
					case TokenType.NONE: 	InitId((int)type, 1);	break;
					case TokenType.GEAR: 	InitId((int)type, 64);	break;
					default: 				InitId((int)type, 25);	break;
					}
				}
				mIsActive = true;
			}
			
			protected override string AnimationName(int typeId)
			{
				switch ((TokenType)typeId)
				{
				case TokenType.YELOW: 	return "minigame_token1";
				case TokenType.RED: 	return "minigame_token2";
				case TokenType.BLUE: 	return "minigame_token3";
				case TokenType.VIOLET:	return "minigame_token4";
				case TokenType.SILVER: 	return "minigame_token5";
				case TokenType.GOLD: 	return "minigame_token6";
				case TokenType.GEAR: 	return "minigame_token_lock";
				
				default: 				return string.Empty;
				}
			}
			
			/// <summary>
			/// NONE has an empty name and gets an empty animation. Every real token wraps each
			/// depth-1 symbol's frame data in ClipableData, so its drawing is clamped to a 160 by
			/// 160 rectangle.
			/// </summary>
			protected override CAnimation CreateAnim(string animName)
			{
				CAnimation resAnim = null;
				
				if (animName != string.Empty)
				{
					resAnim = AniManager.Instantiate(animName);
					resAnim.DoAction( ( ISymbol s, int depth ) =>
						{
							if ( depth == 1 )
							{
								s.ModifyFramesData((Animations.Symbol.BaseData data) =>
									{
										return new ClipableData(data, new Geom2d.Rect(0.0f, 0.0f, 160.0f, 160.0f));
									});
							}
							return true;
						} );
				}
				else
				{
					resAnim = AniManager.InstantiateEmpty();
				}
				return resAnim;
			}
			
			/// <summary>
			/// Logs each time a token type's pool runs dry and a fresh animation has to be built.
			/// </summary>
			public override CAnimation Get(int typeId, bool autoplay)
			{
				if (mPools[typeId].Count == 0)
				{
					Debug.LogWarning("++++++++++++ NEW   "+((TokenType)typeId));
				}
				
				return base.Get(typeId, autoplay);
			}
			
			public override void Free(CAnimation anim)
			{
				base.Free(anim);
			}
			
			/// <summary>
			/// Frame data that emits one textured quad clipped to mClipRect. Prepare computes the
			/// local transform used for clamping and the global transform used for output.
			/// ProduceGeometry clamps the corners and shifts the texture coordinates by the same
			/// fraction, so the image is cut off rather than squeezed.
			/// </summary>
			private sealed class ClipableData : Animations.Symbol.BaseData
			{
				private Geom2d.Rect mClipRect;
				private Vector2[] mTransformedVertices;
				private Vector2[] mClampedVertices;
				private Vector2 mTexSize;
				
				public ClipableData(Animations.Symbol.BaseData src, Geom2d.Rect clipRect) : base(src)
				{
					mClipRect = clipRect;
					
					// The quad size in local units is the pixel size of the texture divided by the
					// frame scale.
					Geom2d.Rect pixRect = texture.PixelRect;
					Geom2d.Rect texRect = texture.TexRect;
					float width = pixRect.Width/scaleX;
					float height = pixRect.Height/scaleY;
					
					mVertices =
						new Vector2[]
						{
						transform.ApplyTo(new Vector2(0.0f, 			0.0f)),
						transform.ApplyTo(new Vector2(       width, 	0.0f)),
						transform.ApplyTo(new Vector2(       width, height)),
						transform.ApplyTo(new Vector2(0.0f, 	height))
					};
					
					mTransformedVertices = new Vector2[4];
					mClampedVertices = new Vector2[4];
					
					// Texture v coordinates are flipped as 1 - y. Corner order matches mVertices:
					// 00, 10, 11, 01.
					mTexCoords =
						new Vector2[]
						{
						new Vector2(texRect.pt00.x, 1.0f - texRect.pt00.y),
						new Vector2(texRect.pt11.x, 1.0f - texRect.pt00.y),
						new Vector2(texRect.pt11.x, 1.0f - texRect.pt11.y),
						new Vector2(texRect.pt00.x, 1.0f - texRect.pt11.y)
					};
					mTexSize = new Vector2(texRect.Width, texRect.Height);
				}
				
				/// <summary>
				/// The transforms are only recomputed when the symbol has both a parent and a
				/// grandparent. Otherwise the previous frame's matrices stay in use.
				/// </summary>
				public override void Prepare(Symbol parent, ref Matrix2D transformBeforeParent, ref Matrix2D parentTransform, ref Matrix2D localLayerAndUserTransform)
				{
					if (parent != null && parent.mParent != null)
					{
						Matrix2D parentMatrix = parent.Parent.Transform;
						
						// transform chain [ <-- user_transform <-- local_layer_transform <-- parent_transform <-- parent.local <- cur_local ]
						mLocTransform  = parentMatrix;
						mLocTransform *= parentTransform;
						mLocTransform *= localLayerAndUserTransform;
						// transform chain [ glob <-- <user_transform> <-- <local_layer_transform> <-- <parent_transform> <-- parent.local <- cur_local ]
						// invert sibling's transform to remove parent and parent local transforms, since it applied in ProduceGeometry
						mGlobTransform = transformBeforeParent * parentMatrix.Invert;
					}
				}
				
				/// <summary>
				/// Corners 0 and 2 give the quad's extent, which assumes an axis-aligned quad.
				/// Example: a quad spanning x from 0 to 200, clipped at 160. Corner 2 moves by -40
				/// out of a length of 200, so its u shifts by -0.2 of the texture width and shows
				/// the left 80% of the image.
				/// </summary>
				public override int ProduceGeometry(List<Vector2> vertices, List<Vector2> textures)
				{
					// apply direct tranform and calc clamping info
					for (int i = 0; i < 4; ++i)
					{
						Vector2 p = mLocTransform.ApplyTo(mVertices[i]);
						mTransformedVertices[i] = p;
						mClampedVertices[i] = new Vector2(Mathf.Clamp(p.x, mClipRect.pt00.x, mClipRect.pt11.x), Mathf.Clamp(p.y, mClipRect.pt00.y, mClipRect.pt11.y));
					}
					
					Vector2 length = mTransformedVertices[2] - mTransformedVertices[0];
					// apply clamped geometry and texture to vertice list
					for (int i = 0; i < 4; ++i)
					{
						Vector2 offset = mClampedVertices[i] - mTransformedVertices[i];
						vertices.Add(mGlobTransform.ApplyTo(mClampedVertices[i]));
						// The v offset is negated because v was flipped in the constructor. The
						// method returns 1 after adding four vertices and four texture
						// coordinates.
						textures.Add(mTexCoords[i] + new Vector2(mTexSize.x*offset.x/length.x, -mTexSize.y*offset.y/length.y));
					}
					
					return 1;
				}
			}
		}
		
		/// <summary>
		/// Caches splash texts in two dictionaries, index 0 for plain and 1 for combo, each mapping
		/// the text to a free list. Each animation carries its (text, index) pair in UserData, so
		/// Free can find its list.
		/// </summary>
		private class ComboTextPool
		{
			private Dictionary<string, List<CAnimation>>[] 	mTable;
			
			private FormattedText 						mText 		= new FormattedText();
			
			private bool 								mIsActive = true;
			
			public ComboTextPool()
			{
				mTable = new Dictionary<string, List<CAnimation>>[2] ;
				for (int i = 0; i < 2; ++i) mTable[i] = new Dictionary<string, List<CAnimation>>();
			}
			
			/// <summary>
			/// A cache miss creates the dictionary key first, so that a later Free of the freshly
			/// built animation finds a list under that text.
			/// </summary>
			public CAnimation Get(string text, bool isCombo)
			{
				int typeInd = isCombo? 1 : 0;

				List<CAnimation> innerList;
				if (mTable[typeInd].TryGetValue(text, out innerList))
				{
					if (innerList.Count > 0)
					{
						CAnimation anim = innerList[innerList.Count - 1];
						innerList.RemoveAt(innerList.Count - 1);
						return anim;
					}
				}
				else
				{
					mTable[typeInd].Add(text, new List<CAnimation>());
				}

				// The combo style uses "minigame_combo" and the plain style "minigame_combo2". The
				// rendered text is then added as a child of the "anim" node.
				CAnimation wrappedAnim = AniManager.Instantiate(isCombo? "minigame_combo" : "minigame_combo2");
				wrappedAnim.UserData = new Pair<string, int>(text, typeInd);

				// The font and colours are set only when the label has a text interface; otherwise
				// mText keeps the settings from the previous build.
				ITextSymbol tSym = wrappedAnim.FindChild( new SearchPath("anim.label_combo", 1)).GetTextInterface;
				if (tSym != null)
				{
					mText.WordWrap = false;
					mText.DefaultColor = tSym.TextColor;
					mText.DefaultBorderColor = Color.black;
					mText.DefaultFont = ResourceManager.Singleton.GetFont("animation_huge_font");
				}
				mText.SetText(text);
				Geom2d.Size textSize = mText.GetTextSize();
				List<Graphics.ImageRect> textImgList = new List<Graphics.ImageRect>();
				// The origin is placed at minus half the text size so the text is centred. The
				// huge rectangle keeps it from clipping.
				mText.PushToSequence(textImgList, new Geom2d.Rect(-textSize.width/2, -textSize.height/2, 100000.0f, 100000.0f));
				
				CAnimation textAnim = CAnimation.ImageList2Animation(textImgList, Matrix2D.identity);
				
				wrappedAnim.AddChildTo(new SearchPath("anim",1), false, textAnim, false);
				
				return wrappedAnim;
			}
			
			/// <summary>
			/// Expects an animation produced by Get, because the UserData pair is cast without a
			/// check. After Clear, freed animations are destroyed instead.
			/// </summary>
			public void Free(CAnimation anim)
			{
				if (mIsActive)
				{
					Pair<string, int> pair = (Pair<string, int>)anim.UserData;
					mTable[pair.second][pair.first].Add(anim);
				}
				else
				{
					anim.Clear();
				}
			}
			
			/// <summary>
			/// Destroys every cached splash and empties both dictionaries. From then on Free
			/// destroys instead of caching.
			/// </summary>
			public void Clear()
			{
				for (int i = 0; i < 2; ++i)
				{
					// освобождаем кэшированные анимации
					Dictionary<string, List<CAnimation>>.Enumerator e = mTable[i].GetEnumerator();
					while (e.MoveNext())
					{
						List<CAnimation> list = e.Current.Value;
						for (int j = 0, n = list.Count; j < n; ++j)
						{
							list[j].Clear();
						}
					}
					mTable[i].Clear();
				}
				mText.Clear();
				mIsActive = false;
			}
		}

		/// <summary>
		/// mPool[type][value] holds a PoolInfo for one "+value" text of one score type. A list
		/// grows on demand so that the value doubles as the index.
		/// </summary>
		private class ScoreTextPool
		{
			/// <summary>
			/// All animations of one type and value share a single rendered "+N" image sequence,
			/// which is built on the first BuildText and released in Clear.
			/// </summary>
			private class PoolInfo
			{
				private List<CAnimation> mPool;
				private List<Graphics.ImageRect> mTextSequence;
				
				private ScoreTextType 		mType;
				private string 				mTypeName;
				private int 				mValue;
				
				public PoolInfo(ScoreTextType type, int val)
				{
					mPool = new List<CAnimation>();
					mTextSequence = null;
					
					mValue = val;
					mType = type;
					mTypeName = "minigame_plus_";
					switch (type)
					{
					case ScoreTextType.COINS:		mTypeName += "coins";	break;
					case ScoreTextType.FURY:		mTypeName += "fury";	break;
					case ScoreTextType.SUPERSCORE:	mTypeName += "prize";	break;
                    default: break;
					}
				}
				
				/// <summary>
				/// Falls back to building a new animation, and logs it, when no cached copy is
				/// left.
				/// </summary>
				public CAnimation Get()
				{
					CAnimation anim;
					
					if (mPool.Count > 0)
					{
						anim = mPool[mPool.Count-1];
						mPool.RemoveAt(mPool.Count-1);
					}
					else
					{
						Debug.Log("Construct["+mType.ToString()+"] value = "+mValue);
						anim = BuildText();
					}
					
					return anim;
				}
				
				public void SetCapacity(int capacity)
				{
					for (int i = 0; i < capacity; ++i) mPool.Add(BuildText());
				}
				
				public void Free(CAnimation anim)
				{
					mPool.Add(anim);
				}
				
				/// <summary>
				/// Each cached animation's text child is detached and cleared before the animation
				/// itself. The shared image rects are released once at the end, after no animation
				/// uses them.
				/// </summary>
				public void Clear()
				{
					for (int i = 0, n = mPool.Count; i < n; ++i) 
					{
						Triplet<ScoreTextType, int, CAnimation> ti = mPool[i].UserData as Triplet<ScoreTextType, int, CAnimation>;
						if (ti != null)
						{
							CAnimation textAnim = ti.third;
							if (textAnim != null)
							{
								textAnim.Detach();
								textAnim.Clear();
							}
						}
						mPool[i].Clear();
					}
					mPool.Clear();
					if (mTextSequence != null)
					{
						for (int i = 0, n = mTextSequence.Count; i < n; ++i)
						{
							mTextSequence[i].Release();
						}
						mTextSequence.Clear();
						mTextSequence = null;
					}
				}
				
				/// <summary>
				/// A missing resource yields an empty animation, still tagged with UserData so Free
				/// accepts it. Otherwise "+value" is rendered once into mTextSequence and spliced
				/// into "anim.text" of every copy.
				/// </summary>
				private CAnimation BuildText()
				{
					CAnimation anim = AniManager.Instantiate(mTypeName);
					CAnimation textAnim = null;
					
					if (anim == null)
					{
						anim = AniManager.InstantiateEmpty();
					}
					else
					{
						if (mTextSequence == null)
						{
							ITextSymbol tSym = anim.FindChild( new SearchPath("anim.text", 1)).GetTextInterface;
							
							FormattedText text = new FormattedText();
							text.WordWrap = false;
							
							text.DefaultFont = ResourceManager.Singleton.GetFont(tSym.FontName, tSym.FontSize, tSym.Bold, true);
							text.DefaultColor = tSym.TextColor;
							
							text.SetText("+"+mValue.ToString());
							Geom2d.Size textSize = text.GetTextSize();
							
							mTextSequence = new List<Graphics.ImageRect>();
							text.PushToSequence(mTextSequence, new Geom2d.Rect(-textSize.width / 2 , -textSize.height / 2, 1000000.0f, 1000000.0f));
							
							text.Clear();
						}
						
						textAnim = CAnimation.ImageList2Animation(mTextSequence, Matrix2D.identity, false);
						anim.ReplaceAnimation(new SearchPath("anim.text", 1), textAnim);
					}
					
					// The (type, value, textAnim) triplet in UserData is what ScoreTextPool.Free
					// and PoolInfo.Clear read back.
					anim.UserData = new Triplet<ScoreTextType, int, CAnimation>(mType, mValue, textAnim);
					
					return anim;
				}
			}
			
			/// <summary>
			/// One list per ScoreTextType, indexed by the emitted value.
			/// </summary>
			private List<PoolInfo> [] mPool = new List<PoolInfo>[3];
			
			/// <summary>
			/// Each table row is {value, number of copies to prebuild}. For captVal1, indices 0 to
			/// 5 are created, value 5 gets 5 copies, then the list grows to 25 and value 25 gets 2
			/// copies. The coins table prebuilds 48 animations in total.
			/// </summary>
			public ScoreTextPool()
			{
				// индекс внешнего массива - тип эмиттора текста
				// индекс внутреннего массива - значение эмиттора текста
				int[][] captVal0 = new int[][]{new int[]{4, 1}, new int[]{5, 14}, new int[]{7, 12}, new int[]{10, 3}, 	new int[]{12, 1}, new int[]{15, 4}, 
													new int[]{17, 2}, new int[]{20, 2}, new int[]{22, 1}, new int[]{25, 2},		new int[]{27, 1}, new int[]{30, 1}, 
													new int[]{34, 1}, new int[]{35, 1},  new int[]{37, 1}, new int[]{40, 1}};
		
		
				int[][] captVal1 = new int[][]{new int[]{5, 5}, new int[]{25, 2}};
		
				int[][] captVal2 = new int[][]{new int[]{2, 1}, new int[]{4, 1}, new int[]{10, 2}};
				
				int[][][] captVal = new int[][][]{captVal0, captVal1, captVal2};
				
				for (int i = 0; i < 3; ++i)
				{
					mPool[i] = new List<PoolInfo>(100);
					for (int j = 0, n = captVal[i].Length; j < n; ++j)
					{
						int 	val		= captVal[i][j][0];
						int 	capt 	= captVal[i][j][1];
						
						while (mPool[i].Count <= val) mPool[i].Add(new PoolInfo((ScoreTextType)i, mPool[i].Count));
						
						// PoolInfo values equal their list index, because each one is created with
						// the current Count.
						mPool[i][val].SetCapacity(capt);
					}
				}
			}

			/// <summary>
			/// Grows the type's list up to value on demand. A negative value returns null.
			/// </summary>
			public CAnimation Get(ScoreTextType type, int value)
			{
				if (value >= 0)
				{
					while (mPool[(int)type].Count <= value) mPool[(int)type].Add(new PoolInfo(type, mPool[(int)type].Count));
					return mPool[(int)type][value].Get();
				}
				return null;
			}

			/// <summary>
			/// Returns true and sets anim to null only when the animation carries a valid triplet
			/// for an existing slot. Otherwise it returns false and leaves anim untouched, so the
			/// caller has to dispose of it.
			/// </summary>
			public bool Free(ref CAnimation anim)
			{
				if (anim != null && anim.UserData is Triplet<ScoreTextType, int, CAnimation>)
				{
					Triplet<ScoreTextType, int, CAnimation> ti = (Triplet<ScoreTextType, int, CAnimation>)anim.UserData;
					
					ScoreTextType type = ti.first;
					int val							= ti.second;
					
					// The checks keep the type in 0 to 2 and the value inside the list, so the
					// indexer never throws.
					if (val >= 0 && type >= 0 && (int)type < 3 && mPool[(int)type].Count > val)
					{
						mPool[(int)type][val].Free(anim);
						anim = null;
						return true;
					}
				}
				return false;
			}
			
			
			/// <summary>
			/// Empties every PoolInfo and every type list.
			/// </summary>
			public void Clear()
			{
				for (int i = 0; i < 3; ++i)
				{
					for (int j = 0, n = mPool[i].Count; j < n; ++j)
					{
						if (mPool[i][j] != null) mPool[i][j].Clear();
					}
					mPool[i].Clear();
				}
			}
		}
		#endregion
		
		
		
		/// <summary>
		/// With 20-unit tokens, cell (2, 0) places the text at ((2 + 0.75) * 20, (8 - 0 - 1) * 20)
		/// = (55, 140), scaled to 0.1. The score animation removes itself on its last frame. The
		/// four bubbles then fly from the same point to a fixed target that depends on the type.
		/// </summary>
		public override bool EmitText(int x, int y, ScoreTextType type, int numberToEmit)
		{
			if (IsConstructed)
			{
				CAnimation boardAnim = mAnimation;
				
				// place text just over fist cell
				Geom2d.Vector offset = new Geom2d.Vector( (x+0.75f) * TokenSize.width, (SIZE- y - 1) * TokenSize.height);
				
				{
					CAnimation anim = mScoreTextPool.Get(type, numberToEmit);
					anim.ResetAndSetSpeed(1);
					boardAnim.AddChildTo(SearchPath.Root, false, anim, true);
					TransformChangeModifier tm = new TransformChangeModifier(Matrix2D.TranslateScale(offset.x, offset.y, 0.1f, 0.1f));
					anim.Root.CurTransformModifier = tm;
					// On the last frame the text detaches itself and goes back to its pool. Free
					// sets the reference to null on success, so only an animation the pool
					// rejected is cleared here.
					anim.AttachCommand(SearchPath.Root, anim.Root.TotalFrames, new CommandRTDelegate( (ISymbol s) => 
						{ 
							boardAnim.DeattachChild(anim.Root);
							mScoreTextPool.Free(ref anim);
							if (anim != null) anim.Clear();
							return true; 
						} ));
				}
				
				// посчитаем цель
				Geom2d.Vector targetPos = new Geom2d.Vector();
				// Any other type leaves the target at the zero vector.
				switch (type)
				{
				case ScoreTextType.COINS: 		targetPos = new Geom2d.Vector( 170.0f, 5.0f);		break;
				case ScoreTextType.FURY:		targetPos = new Geom2d.Vector(-43.0f, 100.0f);		break;
				case ScoreTextType.SUPERSCORE:	targetPos = new Geom2d.Vector(175.0f, 90.0f);		break;
				}
				
				// добавим пузырьки
				float bubbleSize = 0.15f;
				float period = UnityEngine.Random.Range(0.8f, 1.3f);
				float randomize = UnityEngine.Random.Range(0.0f, 1.0f);
				Geom2d.Vector dir = offset - targetPos;
				float dist = dir.Magnitude();
				// The spin count scales with the flight distance: a 160-unit trip gives rotNumber
				// 4, so the angle term advances 4π, two full turns, as the tween time goes from 0
				// to 1.
				float rotNumber = dist / 160.0f * 4.0f;
				
				int bubbleCount = 4;
				for (int i = 0; i < bubbleCount; ++i)
				{
					// Delays are i * 0.1 / 4, that is 0, 0.025, 0.05 and 0.075. Opacities are (4 -
					// i) / 4, that is 1, 0.75, 0.5 and 0.25, so the bubbles trail behind one
					// another.
					float delay = ((float)i * 0.1f)  / (float)bubbleCount;
					CAnimation bubble = mBubblesPool.Get((int)type, true);
					boardAnim.AddChildTo(SearchPath.Root, false, bubble, true);
					Transform3ChangeModifier tm = new Transform3ChangeModifier(Matrix2D.TranslateScale(offset.x, offset.y, bubbleSize, bubbleSize)
																				, Matrix2D.identity
																				, Matrix2D.identity);
					bubble.Root.CurTransformModifier = tm;
					bubble.Root.CurTransparencyModifier = new TransparencyModifier((float)(bubbleCount-i)/bubbleCount);
					
					// The transform accessor is registered before the tween is created. Tween type
					// 49 carries the bubble to the target coordinates.
					TweenTransformAccessor.Registrate();
						TweenEngine.Tween moveFunc = TweenEngine.Tween.To(tm, 49, period);
						moveFunc = moveFunc.Delay(delay);
						moveFunc.Target(targetPos.x, targetPos.y).Start(TweenManagerAccessor.Manager())
						.SetCallback( (int eventType, IBaseTween source) => 
							{ 
								if (eventType == TweenCallback.COMPLETE) 
								{
									boardAnim.DeattachChild(bubble.Root);
									mBubblesPool.Free(bubble); 
								}
								
								if (eventType == TWEEN_UPDATE_EVENT)
								{
									float t = source.GetCurrentTime();
									// The spiral radius is 20 * (0.5 - |t - 0.5|): 0 at t = 0, 10
									// at t = 0.5 and 0 again at t = 1. The random phase randomize
									// makes each call spiral differently.
									float weight = 20.0f * (0.5f - Mathf.Abs(t - 0.5f));
									// Transform2 carries the spiral offset on top of the straight
									// path that the tween drives.
									t = (t + randomize) * rotNumber * (float)System.Math.PI;
									tm.Transform2 = Matrix2D.Translate(weight * Mathf.Cos(t), weight * Mathf.Sin(t));
								}
							});
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The splash is centred at (80, 80) for combos and (80, 60) otherwise. It returns to its
		/// pool from the command on its last frame.
		/// </summary>
		public override bool ShowSplash(string text, bool isCombo)
		{
			if (IsConstructed)
			{
				CAnimation boardAnim = mAnimation;
				CAnimation anim = mComboTextPool.Get(text, isCombo);
				anim.ResetAndSetSpeed(1);
				boardAnim.AddChildTo(SearchPath.Root, false, anim, true);
				// HD text gets twice the scale, 0.25 instead of 0.125.
				float coef = (!GuiScreenInfo.IsHdText())? 0.125f : 0.250f;
				anim.Root.CurTransformModifier = new TransformChangeModifier(Matrix2D.TranslateScale(80.0f,
																						80.0f + (isCombo? 0 : -20), 
				                                                                        coef, coef));
				// The splash stops at frame 0 before it goes back into the pool, so a reused copy
				// does not continue from its last frame.
				anim.AttachCommand(SearchPath.Root, anim.Root.TotalFrames, new CommandRTDelegate( (ISymbol s)=>
					{
						boardAnim.DeattachChild(s);
						s.Play(0, true);
						mComboTextPool.Free(anim);
						return true;
					} ));
				return true;
			}
			return false;
		}
		
		public override void UnselectAll()
		{
			if (IsConstructed)
			{
				for (int i = 0; i < SIZE; ++i)
					for (int j = 0; j < SIZE+1; ++j)
					{
						// The break leaves only the inner loop, so at most one selected token per
						// column is cleared and the scan goes on to the next column.
						if (mTable[i][j] != null && mTable[i][j].Selected) { mTable[i][j].InstantUnselect(); break; }
					}
			}
		}
		
		/// <summary>
		/// Shakes only tokens that are idle and sit between the gear rows and row 7. The overflow
		/// row is excluded. onFinish fires when the last of them completes, and never when none
		/// qualified.
		/// </summary>
		public override void Shake (bool bVertical, float time, Action onFinish)
		{
			if (IsConstructed)
			{
				float normTime = 0.2f;
				// The period count is the number of whole 0.2 steps plus one. For example, time
				// 0.5 gives floor(2.5) + 1 = 3 oscillations.
				float numPeriods = Mathf.Floor(time / normTime) + 1.0f;
				
				int waiters = 0;
				Action<IToken> onTokenFinished = (IToken tk) => 
					{ 
						(tk as Token).mTransform.Transform2 = Matrix2D.identity;
						--waiters;
						if (waiters == 0 && onFinish != null) onFinish(); 
					};
				if (bVertical)
				{
					for (int i = 0; i < SIZE; ++i)
					{
						// Integer division staggers the columns in pairs: columns 0 and 1 start at
						// 0, columns 2 and 3 at 0.03, and so on up to 0.09 for columns 6 and 7.
						float offs = 0.03f*(i/2);
						// The amplitude is 3% of the token size, which is 0.6 units for 20-unit
						// tokens, with the Y sign flipped to match cell order.
						for (int j = mReductionSize; j < SIZE; ++j)
						{
							if (mTable[i][j] != null && !mTable[i][j].IsInAction)
							{
								Geom2d.Vector dist = new Geom2d.Vector(mTokenSize);
								dist.y = -dist.y * 0.03f;
								dist.x = 0.0f;
								++waiters;
								mTable[i][j].PositionAdjust = Geom2d.Vector.Zero;
								mTable[i][j].DoTemporalMove(dist, TweenTransformAccessor.CoordinateToChange.XY, 
									ObjectsPool<ShakerEq>.Instance.Allocate().Init(numPeriods), offs, time, onTokenFinished);
							}
						}
					}
				}
				else
				{
					for (int j = mReductionSize; j < SIZE; ++j)
					{
						// Rows are staggered in pairs counted from the first non-gear row, like
						// the columns in the vertical case.
						float offs = 0.03f*((j-mReductionSize)/2);
						for (int i = 0; i < SIZE; ++i)
						{
							if (mTable[i][j] != null && !mTable[i][j].IsInAction)
							{
								Geom2d.Vector dist = new Geom2d.Vector(mTokenSize);
								dist.x *= 0.03f;
								dist.y = 0.0f;
								++waiters;
								mTable[i][j].PositionAdjust = Geom2d.Vector.Zero;
								mTable[i][j].DoTemporalMove(dist, TweenTransformAccessor.CoordinateToChange.XY, 
		     							ObjectsPool<ShakerEq>.Instance.Allocate().Init(numPeriods), offs, time, onTokenFinished);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Each token's sparkle delay is i + SIZE - j plus a random 0 to 5 ticks, so the sparkles
		/// sweep diagonally. Cell (0, 7) starts after 1 to 6 ticks and cell (7, 0) after 15 to 20.
		/// Overflow tokens take part as well.
		/// </summary>
		public override void SparkleWave()
		{
			if (IsConstructed)
			{
				for (int i = 0; i < SIZE; ++i)
					for (int j = 0; j < SIZE+1; ++j)
						if (mTable[i][j] != null) mTable[i][j].ScheduleSparkleBegin( i + SIZE - j + UnityEngine.Random.Range(0, 6));
			}
		}
		
		/// <summary>
		/// Easing for Shake, pooled through ObjectsPool. The collected flag is the pool's
		/// bookkeeping, and DoTemporalMove frees the instance on completion.
		/// </summary>
		class ShakerEq : TweenEngine.TweenEquation, ObjectsPool<ShakerEq>.ICollectable
		{
			private float k;
			
			bool 	mIsCollected = false;
			bool ObjectsPool<ShakerEq>.ICollectable.IsCollected	{ get { return mIsCollected; } }
			void ObjectsPool<ShakerEq>.ICollectable.PrepareForCollection()		{ mIsCollected = true;  }
			void ObjectsPool<ShakerEq>.ICollectable.RestoreAfterCollection()	{ mIsCollected = false; }
			
			public ShakerEq() { }

			public ShakerEq Init(float periods)
			{
				// k turns the period count into radians. With 3 periods, k = 6π.
				k = periods * 2.0f * (float)Mathf.PI;
				return this;
			}
			
			/// <summary>
			/// sin(t * k) * (1 - t) starts and ends at 0 and swings in both directions with a
			/// linearly decaying amplitude, so the token comes back to its cell.
			/// </summary>
			public override float Compute(float t)
			{
				return Mathf.Sin(t * k) * Mathf.Pow(1.0f - t, 1.0f);
			}

			public override bool IsValueOf(string str)
			{
				return str == "SHAKE";
			}

			public override string ToString()
			{
				return "SHAKE";
			}
		}
		
		/// <summary>
		/// Easing for falls: a constant-acceleration drop that covers exactly mHeightToFall in
		/// mFallTime, followed by a fixed extra 0.2 of small bounce.
		/// </summary>
		class FallDownEq : TweenEngine.TweenEquation, ObjectsPool<FallDownEq>.ICollectable
		{
			float mGravity;
			float mHeightToFall;
			float mInitialVelocity;
			float mFallTime;
			float mShakePower;
			float mExtraTime;

			bool 	mIsCollected = false;
			bool ObjectsPool<FallDownEq>.ICollectable.IsCollected	{ get { return mIsCollected; } }
			void ObjectsPool<FallDownEq>.ICollectable.PrepareForCollection()		{ mIsCollected = true;  }
			void ObjectsPool<FallDownEq>.ICollectable.RestoreAfterCollection()		{ mIsCollected = false; }
			
			public FallDownEq() { }
			
			/// <summary>
			/// Gravity must be positive, because the fall time divides by it. Init solves v0 * T +
			/// g * T² / 2 = h for T. For example, g = 1000, h = 20 and v0 = 0 give T = √40000 /
			/// 1000 = 0.2, so FullTime is 0.4.
			/// </summary>
			public FallDownEq Init(float gravity, float heightToFall, float initialVelocity, float shakePower)
			{
				mGravity = gravity;
				mHeightToFall = heightToFall;
				mInitialVelocity = initialVelocity;
				// vf^2 = vi^2 + 2*G*h
				float sqr = initialVelocity * initialVelocity + 2.0f * mGravity * mHeightToFall;
				mFallTime = (-initialVelocity + Mathf.Sqrt(sqr)) / gravity;
				
				mShakePower = shakePower;
				mExtraTime = 0.2f;
				return this;
			}
			
			public float FullTime
			{
				get { return mFallTime + mExtraTime; }
			}
			
			/// <summary>
			/// The tween's normalized t is scaled back to real time through FullTime, so both
			/// phases share one 0 to 1 input.
			/// </summary>
			public override float Compute(float t)
			{
				t = t * FullTime;
				// During the drop, the distance travelled is normalized by height. With the
				// example above, t = 0.25 is 0.1 of real time: 1000 * 0.01 * 0.5 / 20 = 0.25.
				if (t <= mFallTime)
				{
					// x = v0 * t + g * t*t/2
					t = (mInitialVelocity * t + mGravity * t * t * 0.5f) / mHeightToFall;
				}
				else
				{
					// In the extra phase, t is remapped to run from 0 to 1 over the 0.2-long tail.
					t = (t - mFallTime) / mExtraTime;
					// The dip below 1 is 2 * shakePower / h in normalized units, which is always 2
					// * shakePower units of distance whatever the height. With shakePower 1, the
					// token bounces back 2 units at the middle of the tail.
					t = 1.0f - Mathf.Abs(Mathf.Sin(t * (float)Mathf.PI) * 2.0f / mHeightToFall)*mShakePower;
				}
				
				return t;
			}
			
			public override bool IsValueOf(string str)
			{
				return str == "FALLDOWN";
			}
			
			public override string ToString()
			{
				return "FALLDOWN";
			}
		}
		
		#region token class
		/// <summary>
		/// A token links a type, a pooled animation and a cell. Transform1 fits the sprite into the
		/// cell, Transform2 holds temporary shake or spiral offsets, and Transform3 holds the
		/// travel offset that DoMove tweens to zero. It is "attached" only when it is both in
		/// mTable and parented under its cell symbol.
		/// </summary>
		private class Token : IToken
		{
			#region constructor
			/// <summary>
			/// Starts unattached at (-1, -1) and already holds an animation of its type taken from
			/// the pool.
			/// </summary>
			public Token ( MiniGameBoard board, TokenAnimsPool tokenAnimsPool, SparklesPool sparklesPool, TokenType type)
			{
				mType = type;
				mTokenAnim = null;
				mSparkleAnim = null;
				mSparkleOnFinish = null;
				
				mBoard = board;
				mTokenAnimsPool = tokenAnimsPool;
				mSparklesPool = sparklesPool;
				
				mSelection = null;
				mSelectionShowOnFinish = null;
				mSelectionHideOnFinish = null;
				
				mXPos = -1;
				mYPos = -1;
				
				mInAction = false;
				
				RefreshTokenAnim();
			}
			
			/// <summary>
			/// Any current animation goes back to the pool first. The new one is scaled so its
			/// bounds fill the 20 by 20 square centred on the cell origin. For example, bounds from
			/// (0, 0) to (160, 160) give scale 0.125 and offset -10, mapping onto -10 to 10.
			/// </summary>
			private void RefreshTokenAnim()
			{
				if (mTokenAnim != null)
				{
					mBoard.Board.RemoveChild(mTokenAnim);
					mTokenAnimsPool.Free(mTokenAnim);
				}
				
				// The animation comes from the pool paused (autoplay false); ChangeType and
				// Destroy start labelled frames explicitly.
				mTokenAnim = mTokenAnimsPool.Get((int)mType, false);
				
				if (mTokenAnim.Name != "empty_shape")
				{
					// выставляем анимацию фишки на свои координаты
					Geom2d.Rect bounds = mTokenAnim.Root.GetBounds(true);
					
					float scaleX = 20.0f / bounds.Width;
					float scaleY = 20.0f / bounds.Height;
					float offsetX = -10.0f - bounds.pt00.x * scaleX;
					float offsetY = -10.0f - bounds.pt00.y * scaleY;
					mTransform.Transform1 = Matrix2D.TranslateScale(offsetX, offsetY, scaleX, scaleY);
					
					mTokenAnim.Root.CurTransformModifier = mTransform;
					mTokenAnim.Root.CurTransparencyModifier = mTransparecy;
				}
				else
				{
					mTransform.Transform1 = Matrix2D.identity;
					mTransparecy.Transparency = 1.0f;
				}
			}
			
			private string TokenResourceName(TokenType type)
			{
				switch (type)
				{
				case TokenType.YELOW: 	return "minigame_token1";
				case TokenType.RED: 	return "minigame_token2";
				case TokenType.BLUE: 	return "minigame_token3";
				case TokenType.VIOLET:	return "minigame_token4";
				case TokenType.SILVER: 	return "minigame_token5";
				case TokenType.GOLD: 	return "minigame_token6";
				case TokenType.GEAR: 	return "minigame_token_lock";
				
				default: 				return string.Empty;
				}
			}
			
			// запустить анимацию шестеренки
			public bool PlayGear(bool bPlay)
			{
				// Only an attached gear reacts. The "move" label plays while it rises, and
				// "normal" is shown and stopped when it lands.
				if (IsValid && IsAttached && mType == TokenType.GEAR)
				{
					if (bPlay)
					{
						mTokenAnim.GoToFrame(SearchPath.Root, "move");
						mTokenAnim.Play(1, true);
					}
					else
					{
						mTokenAnim.GoToFrame(SearchPath.Root, "normal");
						mTokenAnim.Play(0, true);
					}
					return true;
				}
				return false;
			}
			#endregion
			
			#region private members
			MiniGameBoard		mBoard;
			CAnimation			mTokenAnim;
			CAnimation			mSparkleAnim;
			CommandRTDelegate	mSparkleOnFinish;
			
			TokenAnimsPool 		mTokenAnimsPool;
			SparklesPool 		mSparklesPool;
			
			/// <summary>
			/// Path and symbol of the cell "_xy" that the animation is parented under. mSymbol is
			/// null whenever the animation is detached.
			/// </summary>
			SearchPath 			mPath;
			ISymbol 			mSymbol;
			
			/// <summary>
			/// The board's single shared selector while this token holds it, with the two pending
			/// command delegates so InstantUnselect can cancel them.
			/// </summary>
			CAnimation			mSelection;
			CommandRTDelegate	mSelectionShowOnFinish;
			CommandRTDelegate	mSelectionHideOnFinish;
			
			TokenType 			mType;
			
			int 				mXPos, mYPos;
			
			/// <summary>
			/// The three transforms are composed into the token animation's root each frame. Shake
			/// callbacks reset Transform2 through this field directly.
			/// </summary>
			public Transform3ChangeModifier 	mTransform = new Transform3ChangeModifier(Matrix2D.identity, Matrix2D.identity, Matrix2D.identity);
			private TransparencyModifier 		mTransparecy = new TransparencyModifier(1.0f);
			
			bool 								mInAction = false;
			bool								mHighlighted = false;
			
			/// <summary>
			/// -1 means no sparkle is scheduled, 0 means start on the next Tick, and a positive
			/// value counts down one per Tick.
			/// </summary>
			int 								mTicksTillSparkleBegin = -1;
			#endregion
			
			#region IToken implementation
			
			public TokenType Type { get { return mType; } }
			public int X { get { return mXPos; } }
			public int Y { get { return mYPos; } }
			
			public bool IsValid { get { return mBoard != null; } }
			
			/// <summary>
			/// Unattached or cleared tokens never report busy. An attached token is busy while its
			/// own tween runs or while the whole board is busy.
			/// </summary>
			public bool IsInAction								{ get { return IsValid && (IsAttached && mInAction || IsAttached && mBoard.IsInAction); } }
			
			/// <summary>
			/// Reads and writes the same Transform2 as PositionAdjust.
			/// </summary>
			public Geom2d.Vector TemporalShift					
			{ 
				get
				{
					// дополнительное смешение в координатах ячейки. Изменяется только модификатором трансформации <<Transform2>>
					if (mTransform != null)
					{
						return mTransform.Transform2.ExtractTranslate;
					}
					return Geom2d.Vector.Zero; 
				}
				set
				{
					if (mTransform != null)
						mTransform.Transform2 = Matrix2D.Translate(value.x, value.y);
				}
			}
			/// <summary>
			/// Tweens the temporary Transform2 offset back to zero. It does not mark the token
			/// busy.
			/// </summary>
			public bool ResetTemporalShift(float time, Action onFinish)
			{
				if (IsValid && IsAttached)
				{
					DoTemporalMove(Geom2d.Vector.Zero, TweenTransformAccessor.CoordinateToChange.XY, null, 0.0f, time, (IToken tk)=> { if (onFinish != null) onFinish(); } );
					return true;
				}
				return false;
			}
			
			/// <summary>
			/// Both tokens swap their logical cells at once and then slide visually from their old
			/// positions. Example: this at (2, 3) and t at (3, 3). This token is attached at (3, 3)
			/// and starts shifted (2 - 3) * 20 = -20 on X, back over its old cell, then tweens to
			/// 0. onFinish waits until both slides have finished.
			/// </summary>
			public bool Swap(IToken token, float time, Action onFinish)
			{
				Token t = token as Token;
				if (t != null && this != t && IsValid && t.IsValid && IsAttached && t.IsAttached && !IsInAction && !t.IsInAction)
				{
					int	x1 = X;
					int	y1 = Y;
					int x2 = t.X;
					int	y2 = t.Y;
					
					Deattach();
					t.Deattach();
					
					Attach(x2, y2);
					t.Attach(x1, y1);
					
					// With a near-zero time, the swap is instant and no slide tween starts.
					if (time > 1e-5)
					{
						mInAction = true;
						t.mInAction = true;
						
						// Y is negated because cell rows and pixel rows run in opposite
						// directions.
						Geom2d.Vector shift = new Geom2d.Vector(mBoard.TokenSize);
						shift.x *= (x1-x2);
						shift.y *= -(y1-y2);
						
						int finished = 0;
						DoMove(shift, Geom2d.Vector.Zero, TweenTransformAccessor.CoordinateToChange.XY, time, 0.0f, null, 
						       (IToken tk)=> { (tk as Token).mInAction = false; ++finished; if (onFinish != null && finished == 2) onFinish(); } );
						t.DoMove(-shift, Geom2d.Vector.Zero, TweenTransformAccessor.CoordinateToChange.XY, time, 0.0f, null,
							(IToken tk)=> { (tk as Token).mInAction = false; ++finished; if (onFinish != null && finished == 2) onFinish(); } );
					}
					return true;
				}
				return false;
			}
			
			public bool MoveTo (int x, int y, float time, Action<IToken> onFinish)
			{
				return MoveToEx(x, y, time, 0.0f, null, onFinish);
			}
			
			/// <summary>
			/// Slides toward the target cell while fading out, without ever taking that cell. The
			/// slide and the fade each decrement the shared count, and the token clears itself when
			/// both are done.
			/// </summary>
			public bool MoveToAndDestroy (int x, int y, float time, Action onFinish)
			{
				if (x >= 0 && y >= 0 && x < MiniGameBoard.SIZE && y < MiniGameBoard.SIZE+1 && IsValid && !IsInAction && IsAttached)
				{
					Geom2d.Vector shift = new Geom2d.Vector(mBoard.TokenSize);
					shift.x *= (x - mXPos);
					// y-координаты ячеек и пикселей идут в обратном порядке
					shift.y *= -(y - mYPos);
					
					
					
					if (time > 1e-5)
					{
						mInAction = true;
						
						int finished = 2;
						Action<IToken> shiftFinished = (IToken tk)=> 	
						{ 
							if (--finished == 0) 
							{
								Clear();
								if (onFinish != null) onFinish(); 
								mInAction = false;
							} 
						};
 
						DoMove(Geom2d.Vector.Zero, shift, TweenTransformAccessor.CoordinateToChange.XY, time, 0.0f, null, shiftFinished);
						DoChangeAlpha(mTransparecy, 1.0f, 0.0f, time, 0.0f, null, shiftFinished);
						// The cell is released at once, so FallDown can refill it while the fading
						// animation still plays.
						LogicDeattach();
					}
					else
					{
						Clear();
					}
					
					return true;
				}
				return false;
			}
			
			// играем анимацию исчезновения
			public bool Destroy(Action onFinish)
			{
				// Needs an "end" label on the animation. The token then plays it and clears itself
				// when playing completes. Its cell is released immediately, so the board does not
				// wait for the animation.
				if (IsValid && !IsInAction && IsAttached && mTokenAnim.Root.Labels.TryToFind("end", out int emptyFrame))
				{
					mInAction = true;
					
					mTokenAnim.GoToFrame("end");
					mTokenAnim.Play(1, true);
					mTokenAnim.Root.addEventListener(Logic.GameEvent.COMPLETED_PLAYING, (Logic.Event evt) => 
													{ 
														Clear(); 
														if (onFinish != null) onFinish(); 
														mInAction = false;
														return true;
													});
					LogicDeattach();
					
					return true;
				}
				return false;
			}
			
			/// <summary>
			/// Switches between the "highlight" and "normal" frames. The flag is stored even when
			/// the token is detached.
			/// </summary>
			public bool Highlighted
			{ 
				get { return mHighlighted; }
				set
				{
					if (value != mHighlighted)
					{
						if (IsValid && IsAttached)
						{
							mTokenAnim.GoToFrame(SearchPath.Root, value ? "highlight" : "normal");
							mTokenAnim.Play(SearchPath.Root, 0, true);
						}
						mHighlighted = value;
					}
				}
			}
			
			public bool Selected
			{
				get { return mSelection != null; }
			}
			
			/// <summary>
			/// Uses the board's one shared selector. Taking it unselects every other token first.
			/// Showing fires onFinish on reaching the "normal" label, and onFinish never fires when
			/// that label is missing. Hiding plays "end" and releases the selector on the last
			/// frame.
			/// </summary>
			public bool SetSelect(bool select, Action onFinish)
			{
				if (IsValid)
				{
					// не выбрана - создаем выбор, 
					if (select != Selected)
					{
						if (mSelection == null)
						{
							// The selector is parented under the token animation at offset (7,
							// 6.5). The cell symbol is brought to the front so the selection draws
							// above its neighbours.
							mSelection = mBoard.AcquireSelector();
							mSelection.ResetAndSetSpeed(1);
							
							mTokenAnim.AddChildTo(SearchPath.Root, false, mSelection, true);
							mSelection.Root.CurTransformModifier = new TransformChangeModifier(Matrix2D.Translate(7.0f, 6.5f));
							
							mBoard.mAnimation.BringToFront (mSymbol);
							
							mSelectionShowOnFinish = new CommandRTDelegate((ISymbol symbol)=>
								{
									mSelectionShowOnFinish = null;
									if (onFinish != null) onFinish();
									return true;
								});
							int pos;
							if (mSelection.Root.Labels.TryToFind("normal", out pos))
							{
								mSelection.AttachCommand(SearchPath.Root, pos, mSelectionShowOnFinish);
							}
						}
						// выбрана - проигрываем анимацию снятия выбора
						else
						{
							mSelectionHideOnFinish = new CommandRTDelegate((ISymbol symbol)=>
								{
									mSelectionHideOnFinish = null;
									InstantUnselect();
									if (onFinish != null) onFinish();
									return true;
								});
							mSelection.AttachCommand(SearchPath.Root, mSelection.Root.TotalFrames, mSelectionHideOnFinish);
							mSelection.Root.CurLabel = "end";
							mSelection.Root.Play(1, true);
						}
						return true;
					}
				}
				return false;
			}
			
			// меняем тип фишки(фишка забита в одной мат.ячейке
			// старая фишка плавно исчезает, на ее месте вырастает новая
			// при пустом значении времени замены - меняем немедленно
			public bool ChangeType(TokenType newType, float time, Action onFinish)
			{
				// With a positive time, the old animation is reparented under the new one and
				// faded from 1 to 0 over that time, then returned to the pool. The new animation
				// plays its "start" label when it has one. A zero time swaps instantly and calls
				// onFinish at once.
				if (IsValid && !IsInAction && mType != newType)
				{
					mType = newType;
					mHighlighted = false;
					RemoveSparkle();
					
					if (time > 1e-5)
					{
						// mTokenAnim is cleared first so that RefreshTokenAnim takes a new
						// animation without returning the old one to the pool mid-fade.
						CAnimation oldAnim = mTokenAnim;
						mTokenAnim = null;
						mBoard.Board.RemoveChild(oldAnim);
						RefreshTokenAnim();
						VisualRefresh();
						TransparencyModifier oldTrans = new TransparencyModifier(1.0f);
						oldAnim.Root.CurTransparencyModifier = oldTrans;
						oldAnim.Root.CurTransformModifier = null;
						mTokenAnim.AddChildTo(SearchPath.Root, true, oldAnim, true);
						DoChangeAlpha( oldTrans, 1.0f, 0.0f, time, 0.0f, null,  (IToken tk) =>
							{
								if (!oldAnim.IsRoot)
									mTokenAnim.RemoveChild(oldAnim);
								
								mTokenAnimsPool.Free(oldAnim);
								if (onFinish != null) onFinish();
							});
						if (mTokenAnim.IsLabelExists("start"))
						{
							mTokenAnim.GoToFrame("start");
							mTokenAnim.Play(1, true);
						}
					}
					else
					{
						RefreshTokenAnim();
						VisualRefresh();
						if (onFinish != null) onFinish();
					}
					
					return true;
				}
				return false;
			}
			
			public bool EmitBubble (Color color, float direction)
			{
				return false;
			}
			
			/// <summary>
			/// Any command still pending on the shared selector is detached by its id. Without
			/// that, a stale callback from this token would fire the next time another token shows
			/// the selector.
			/// </summary>
			public void InstantUnselect()
			{
				if (mSelection != null)
				{
					if (IsValid)
					{
						mBoard.mAnimation.DeattachChild(mSelection.Root);
					}
					
					if (mSelectionShowOnFinish != null)
					{
						int pos = 1;
						if (mSelection.Root.Labels.TryToFind("normal", out pos))
						{
							mSelection.DetachCommand(SearchPath.Root, pos, mSelectionShowOnFinish.InstanceId);
						}
						mSelectionShowOnFinish = null;
					}
					
					if (mSelectionHideOnFinish != null)
					{
						mSelection.DetachCommand(SearchPath.Root, mSelection.Root.TotalFrames, mSelectionHideOnFinish.InstanceId);
						mSelectionHideOnFinish = null;
					}
					mSelection = null;
				}
			}
			#endregion
			
			#region impl. of IActivity
			// вызывается на каждом кадре
			public void Tick()
			{
				// Each tick has a 0.1% chance to start an unscheduled sparkle, about once per 1000
				// ticks on average. Setting the countdown to 0 makes the branch below start it in
				// the same tick.
				if (mTicksTillSparkleBegin ==  -1 && UnityEngine.Random.value < 0.001f) mTicksTillSparkleBegin = 0;
				if (mTicksTillSparkleBegin > 0) --mTicksTillSparkleBegin;
				else 
				if (mTicksTillSparkleBegin == 0)                         
				{
					mTicksTillSparkleBegin = -1;
					BeginSparkle();
				}
			}
			
			#endregion
			
			#region impl. of ISymbolInteraction
			// прицепили к конкретной, мат. и визуальной, ячейках
			public bool IsAttached
			{
				// Requires a cell symbol and a valid column. A token that LogicDeattach has
				// released is not attached, even while its animation still shows.
				get { return IsAnimationAttached && mXPos >= 0; }
			}
			
			public bool IsAnimationAttached
			{
				get { return IsValid && mSymbol != null; }
			}
			
			/// <summary>
			/// Attaching is refused for a token already parented under a symbol or for an occupied
			/// cell. Writing the table entry comes before the symbol lookup.
			/// </summary>
			public void Attach(int x, int y)
			{
				if (IsValid && !IsAnimationAttached && mBoard.TokenTable != null && mBoard.TokenTable[x][y] == null)
				{
					mXPos = x;
					mYPos = y;
					
					mBoard.TokenTable[x][y] = this;
					
					// The cell name joins the single-digit column and row, so (3, 5) becomes "_35"
					// and overflow cell (3, 8) becomes "_38".
					mPath = new SearchPath("_" + x.ToString() + y.ToString(), 1);
					mSymbol = mBoard.Board.FindChild(mPath);
					
					VisualRefresh();
				}
			}
			
			/// <summary>
			/// Removes only the table entry and coordinates; the animation stays where it is.
			/// </summary>
			private void LogicDeattach()
			{
				if (IsValid && IsAttached && mBoard.TokenTable != null)
				{
					mBoard.TokenTable[mXPos][mYPos] = null;
					mXPos = -1;
					mYPos = -1;
				}
			}
			
			/// <summary>
			/// Stops the sparkle and the gear spin, detaches the animation from the board and
			/// forgets the cell symbol.
			/// </summary>
			private void AnimationDeattach()
			{
				if (IsValid && IsAnimationAttached)
				{
					RemoveSparkle();
					PlayGear(false);
					
					if (!mTokenAnim.IsRoot)
					{
						mBoard.Board.RemoveChild(mTokenAnim);
					}
					
					mPath = SearchPath.Root;
					mSymbol = null;
				}
			}
			
			private void Deattach()
			{
				LogicDeattach();
				AnimationDeattach();
			}
			
			/// <summary>
			/// After Clear, the board reference is null, so IsValid is false and every later
			/// operation on this token is refused. Its animation is back in the pool.
			/// </summary>
			public void Clear()
			{
				if (IsValid)
				{
					if (IsAttached) Deattach();
					else
					if (IsAnimationAttached) AnimationDeattach(); // отцепили анимацию, чтобы не было эффекта "зомби-чувака", которого уже считают мертвым, а он еще ходит
					
					mTokenAnimsPool.Free(mTokenAnim);
					mTokenAnim = null;
					
					mSymbol = null;
					mBoard = null;
				}
			}
			#endregion
			
			#region internal resources management
			
			/// <summary>
			/// PositionAdjust is the temporary Transform2 offset, and Position is the Transform3
			/// travel offset that DoMove animates.
			/// </summary>
			public Geom2d.Vector PositionAdjust
			{ 
				get { return mTransform.Transform2.ExtractTranslate; }
				set { mTransform.Transform2 = Matrix2D.Translate(value.x, value.y); }
			}
			
			public Geom2d.Vector Position
			{ 
				get { return mTransform.Transform3.ExtractTranslate; }
				set { mTransform.Transform3 = Matrix2D.Translate(value.x, value.y); }
			}
			
			/// <summary>
			/// The cell origin in full board space. MoveToEx subtracts the values before and after
			/// re-attaching to get the visual jump.
			/// </summary>
			public Geom2d.Vector CellInGridPosition
			{
				get
				{ return (IsValid && mSymbol != null) ? mSymbol.FullTransform.ApplyTo(Geom2d.Vector.Zero) : Geom2d.Vector.Zero; }
			}

			/// <summary>
			/// Snaps Transform3 to startShift and tweens it to endShift, marking the token busy. On
			/// completion the caller's onFinish runs first, then a FallDownEq is returned to its
			/// pool, so callers must not reuse the equation they passed in.
			/// </summary>
			public void DoMove(Geom2d.Vector startShift, Geom2d.Vector endShift, TweenTransformAccessor.CoordinateToChange flag
			                   , float time, float delay, TweenEngine.TweenEquation tweenEq
			                   , Action<IToken> onFinish)
			{
				mTransform.Transform3 = Matrix2D.Translate(startShift.x, startShift.y);
				
				mInAction = true;
				
				TweenTransformAccessor.Registrate();
				TweenEngine.Tween moveFunc = TweenEngine.Tween.To(mTransform, 4 + (int)flag, time);
				moveFunc = moveFunc.Delay(delay);
				if (tweenEq != null) moveFunc = moveFunc.Ease(tweenEq);
				moveFunc.Target(endShift.x, endShift.y).Start(TweenManagerAccessor.Manager())
					.SetCallback( (int type, IBaseTween source) => 
					{ 
						if (type == TweenCallback.COMPLETE) 
						{
							if (onFinish != null) onFinish(this);
							if (tweenEq != null)
							{
								if (tweenEq is FallDownEq) ObjectsPool<FallDownEq>.Instance.Free(tweenEq as FallDownEq);
							}
							// The busy flag is cleared only after the caller's callback has
							// already run.
							mInAction = false;
						}
					});
				// иначе анимацию глобального эффекта не заиграет
				if (PositionAdjust.Magnitude2() > 1e-5f) TweenEngine.Tween.To(mTransform, 50, time).Delay(delay).Target(0.0f, 0.0f).Start(TweenManagerAccessor.Manager());
			}
			
			/// <summary>
			/// Tweens Transform2 without setting the busy flag, so board readiness does not wait
			/// for shakes or drifts. Only ShakerEq instances are returned to their pool here.
			/// </summary>
			public void DoTemporalMove(Geom2d.Vector endShift, TweenTransformAccessor.CoordinateToChange flag
			                   , TweenEngine.TweenEquation tweenEq, float timeOffset, float time
			                   , Action<IToken> onFinish)
			{
				// анимация устранения перекосов или короткая перегруппировка - не ставим флаг анимации,
				TweenTransformAccessor.Registrate();
				TweenEngine.Tween moveFunc =TweenEngine.Tween.To(mTransform, 2 + (int)flag, time);
				
				if (tweenEq != null) moveFunc.Ease(tweenEq);
				moveFunc.Delay(timeOffset).Target(endShift.x, endShift.y).Start(TweenManagerAccessor.Manager())
					.SetCallback((int type, IBaseTween source) => 
					{ 
						if (type == TweenCallback.COMPLETE) 
						{
							// ибо приходится иметь заранее выделенный экземпляр/пул экземпляров для конкретного эффекта и преобразования
							if (tweenEq != null)
							{
								// The shake equation is freed before onFinish runs, so the
								// callback must not use it.
								if (tweenEq is ShakerEq) ObjectsPool<ShakerEq>.Instance.Free(tweenEq as ShakerEq);
							}
							if (onFinish != null) onFinish(this);
						}
					});
			}
			
			/// <summary>
			/// The target must be inside the board including the overflow row, and it must be
			/// empty. Moving onto the token's own cell returns false. The logical move happens
			/// first; a positive time then starts the sprite at its old position and tweens it into
			/// the new cell.
			/// </summary>
			public bool MoveToEx(int x, int y, float time, float delay, TweenEngine.TweenEquation tweenEq, Action<IToken> onFinish)
			{
				if (x >= 0 && y >= 0 && x < MiniGameBoard.SIZE && y < MiniGameBoard.SIZE+1 && IsValid && !IsInAction && IsAttached && mBoard.TokenTable != null && mBoard.TokenTable[x][y] == null)
				{
					if (x != mXPos || y != mYPos)
					{
						// Captured before detaching, because CellInGridPosition is zero once the
						// symbol is gone.
						Geom2d.Vector posBefore = CellInGridPosition;
						Deattach();
						Attach(x, y);
						
						if (time > 1e-5) 
						{
							Geom2d.Vector posAfter = CellInGridPosition;
							Geom2d.Vector dist = posBefore - posAfter;
							
							DoMove(dist, Geom2d.Vector.Zero, TweenTransformAccessor.CoordinateToChange.XY, time, delay, tweenEq, (IToken tk)=>
									{ 
										if (onFinish != null) onFinish(this); 
										mInAction = false; 
									});
						}
						return true;
					}
				}
				return false;
			}
			
			/// <summary>
			/// Sets the start alpha immediately, so the fade does not jump when a delay is given.
			/// </summary>
			public void DoChangeAlpha (TransparencyModifier transMod, float startAlpha, float endAlpha, float time, float delay, TweenEngine.TweenEquation tweenEq, Action<IToken> onFinish)
			{
				transMod.Transparency = startAlpha;

				TweenTransparecyAccessor.Registrate();
				TweenEngine.Tween moveFunc = TweenEngine.Tween.To(transMod, 1, time);
				moveFunc = moveFunc.Delay(delay);
				if (tweenEq != null) moveFunc = moveFunc.Ease(tweenEq);
				moveFunc.Target(endAlpha).Start(TweenManagerAccessor.Manager())
					.SetCallback( (int type, IBaseTween source) => 
					{ 
						if (type == TweenCallback.COMPLETE) 
						{
							if (onFinish != null) onFinish(this);
						}
					});
			}
			
			/// <summary>
			/// Re-parents the token animation under the current cell symbol, first detaching it
			/// from any earlier parent.
			/// </summary>
			private void VisualRefresh()
			{
				if (mSymbol != null)
				{
					if (!mTokenAnim.IsRoot)
					{
						mBoard.Board.RemoveChild(mTokenAnim);
					}
					mBoard.Board.AddChildTo(mSymbol, false, mTokenAnim, true);
				}
			}

			/// <summary>
			/// Zero or a negative value starts the sparkle now. Any other value is counted down by
			/// Tick.
			/// </summary>
			public void ScheduleSparkleBegin(int ticksToWait)
			{
				if (ticksToWait <= 0)
				{
					mTicksTillSparkleBegin = -1;
					BeginSparkle();
				}
				else
				{
					mTicksTillSparkleBegin = ticksToWait;
				}
			}
			
			/// <summary>
			/// Gears and empty tokens never sparkle. A token that is already sparkling restarts its
			/// current sparkle instead of taking a second one.
			/// </summary>
			public void BeginSparkle()
			{
				if (IsValid && Type != TokenType.GEAR && Type != TokenType.NONE)
				{
					if (mSparkleAnim == null)
					{
						mSparkleAnim = mSparklesPool.Get((UnityEngine.Random.Range(0, 2)), true);
			
						// The command on the last frame removes the sparkle and returns it to the
						// pool.
						mSparkleOnFinish = new CommandRTDelegate((ISymbol symbol)=>
							{
								RemoveSparkle();
								return false;
							});
						mSparkleAnim.AttachCommand(SearchPath.Root, mSparkleAnim.Root.TotalFrames, mSparkleOnFinish);
						
						// The sparkle is added under the token animation's root, so it follows the
						// token's transforms.
						if (mTokenAnim.Root != null) mBoard.mAnimation.AddChildTo(mTokenAnim.Root, false, mSparkleAnim, true);
					}
					else
					{
						mSparkleAnim.ResetAndSetSpeed(1);
					}
				}
			}
			
			/// <summary>
			/// The pending last-frame command is detached before the sparkle goes back to the pool,
			/// so it cannot fire on a reused sparkle.
			/// </summary>
			private void RemoveSparkle()
			{
				if (IsValid && mSparkleAnim != null)
				{
					mBoard.mAnimation.DeattachChild(mSparkleAnim.Root);
					mSparkleAnim.DetachCommand(SearchPath.Root, mSparkleAnim.Root.TotalFrames, mSparkleOnFinish.InstanceId);
					mSparklesPool.Free(mSparkleAnim);
					mSparkleAnim = null;
					mSparkleOnFinish = null;
				}
			}
			#endregion
		}
		#endregion
		/// <summary>
		/// One selector animation for the whole board, lent out by AcquireSelector. mHintAnim is
		/// the hint arrow, created on first use.
		/// </summary>
		private CAnimation 									mSelector = null;
		private CAnimation 									mHintAnim = null;
		private bool 										mInDebugMode = false;
	#endregion
		
		/// <summary>
		/// Only two orthogonally adjacent cells qualify, with deltaX + deltaY equal to 1, and both
		/// must hold tokens. Otherwise the call does nothing.
		/// </summary>
		public override void ShowHint(int x1, int y1, int x2, int y2)
		{
			if (IsConstructed)
			{
				int startX = System.Math.Min(x1,x2);
				int startY = System.Math.Min(y1,y2);
				int deltaX = System.Math.Max(x1,x2)-startX;
				int deltaY = System.Math.Max(y1,y2)-startY;
				if (startX >= 0 && startX < SIZE && startY >= 0 && startY < SIZE && (deltaX+deltaY == 1) && mTable[startX][startY] != null && mTable[startX+deltaX][startY+deltaY] != null)
				{
					// Built once. On its last frame it stops and detaches itself, but it is kept
					// for reuse.
					if (mHintAnim == null)
					{
						mHintAnim = AniManager.Instantiate("minigame_arrow_anim");
						mHintAnim.ResetAndSetSpeed(0);
						mHintAnim.AttachCommand(SearchPath.Root, mHintAnim.Root.TotalFrames, new CommandRTDelegate( (ISymbol symbol)=>
						{
							symbol.Play(0, true);
							mAnimation.DeattachChild(mHintAnim.Root);
							return false;
						} ));
						mHintAnim.Root.CurTransformModifier = new TransformChangeModifier(Matrix2D.identity);
					}
					mHintAnim.ResetAndSetSpeed(1);
					mAnimation.AddChildTo(SearchPath.Root, false, mHintAnim, true);
					float scale = 0.18f;
					Geom2d.Rect rect = mHintAnim.Root.GetBounds(true);
					Matrix2D trans;
					Geom2d.Vector vector = Geom2d.Vector.Zero;
					// A vertical pair keeps the arrow unrotated and shifts it left by 20% of its
					// width. A horizontal pair rotates it by -90° and shifts it by 30% of its
					// height. For example, cells (2, 3) and (3, 3) place it at ((2 + 1) * 20, (8 -
					// 3) * 20) = (60, 100).
					if (deltaX == 0)
					{
						float angle = 0.0f;
						trans = Matrix2D.TRS((startX+1)*TokenSize.width, (SIZE-startY-1)*TokenSize.height, angle, scale, scale);
						vector.x = -rect.Width * 0.2f;
					}
					else
					{
						float angle = (float)(-Math.PI/2.0);
						trans = Matrix2D.TRS((startX+1)*TokenSize.width, (SIZE-startY)*TokenSize.height, angle, scale, scale);
						vector.y = -rect.Height * 0.3f;
					}
					// The arrow's own bounds centre is moved to the origin before it is rotated,
					// scaled and placed, so it pivots about its middle.
					mHintAnim.Root.CurTransformModifier = new TransformChangeModifier(Matrix2D.Translate(vector.x,vector.y) * trans * Matrix2D.Translate(-rect.Center.x, -rect.Center.y));
				}
			}
		}
		
		/// <summary>
		/// Creates the shared selector lazily and unselects every token before handing it out, so
		/// at most one token holds it at a time.
		/// </summary>
		public CAnimation AcquireSelector()
		{
			if (mSelector == null)
			{
				mSelector = AniManager.Instantiate("minigame_token_select");
			}
			if (mSelector != null) UnselectAll();
			
			return mSelector;
		}
	}
}
