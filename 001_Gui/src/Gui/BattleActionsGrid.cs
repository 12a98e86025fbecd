/*
 * Builds and drives a grid of animated ability tiles for battle controls. The static factory
 * creates a grid implementation that places each slot handler in the row its row function returns,
 * centres each row horizontally, and keeps a selector animation over the active slot. Callers push
 * state and progress per handler. Each tile keeps a requested state and a displayed state, and
 * plays the change between them either at once or after a delay counted down in Update. Update
 * must run every frame so that delayed refreshes fire, wiggle transforms reach the tiles and the
 * selector follows the active tile.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Geom2d;
using Animations;
using Matrix2D = Animations.Matrix2D;

namespace Gui
{
	public static class BattleActionsGrid
	{
		public static IBattleActionsGrid ConstructAbilities(ICollection slots, Func<int, int> rowPlacer)
		{
			return Construct(slots, rowPlacer, "battle_control_abil_tile", "battle_control_abil_selector", "abilities.icons", "selector", "progress");
		}

		public static IBattleActionsGrid Construct(ICollection slots, Func<int, int> rowPlacer, 
			                                           string tileAnim, string selectorAnim, 
			                                           string iconsPath, string selectionPath, string progressPath)
		{
			return new BattleActionsGridImpl(slots, rowPlacer, tileAnim, selectorAnim, iconsPath, selectionPath, progressPath);
		}

		/// <summary>
		/// Each state maps to display flags in ExtractStateFlags: Extinct greys the icons, Inactive
		/// shows the progress bar, AlmostReady shows the closed frame, and Ready shows none of
		/// these.
		/// </summary>
		public enum SlotState
		{
			Extinct			=	0,
			Inactive		=	1,
			AlmostReady		=	2,
			Ready			=	3,
		}

		public interface ISlotHandler
		{
			string		SlotTypeName	{ get; }
			/// <summary>
			/// Called for every tile on each Update with the tile's displayed state and its centre
			/// in grid pixels; the returned matrix becomes the tile's second transform, and it is
			/// copied to the selector while that tile is active.
			/// </summary>
			Matrix2D	Wiggle(SlotState slotState, Vector centerPos);
		}

		/// <summary>
		/// Snapshot from EnumerateSlots; column is the index within its row, and state is the
		/// requested state, which can differ from the screen while a delayed refresh is pending.
		/// </summary>
		public struct SlotInfo
		{
			public ISlotHandler handler;
			public int row;
			public int column;

			public SlotState state;
			public float progress;

			public SlotInfo(ISlotHandler handler, int row, int column, SlotState state, float progress)
			{
				this.handler	=	handler;
				this.row	=	row;
				this.column	=	column;
				this.state	=	state;
				this.progress	=	progress;
			}
		}

		public interface IBattleActionsGrid
		{
            AnimationObject AnimObject { get; }
            IEnumerable<SlotInfo> EnumerateSlots();
			void SetState(ISlotHandler slotHandler, SlotState state, bool showTransition, float delay);
			SlotState GetState(ISlotHandler slotHandler);
			Rect GetSlotRect(ISlotHandler slotHandler);
			
			void SetProgress(ISlotHandler slotHandler, float progress);
			
			ISlotHandler ActiveSlot								{ get; set; }
			int ActiveSlotID									{ get; set; }
			ISlotHandler FindSlot(Vector position);
			Rect GridRect										{ get; }
		}

        private class BattleActionsGridImpl : AnimationObject, IBattleActionsGrid
		{
			private const int TILE_SPAN_X = 10;
			private const int TILE_SPAN_Y = 10;
			/// <summary>
			/// Smaller vertical gap used when the row function yields exactly four rows, paired
			/// with GRID_OFFSET_FOR_SMALL.
			/// </summary>
			private const int TILE_SPAN_Y_SMALL = 6; // When num rows = 4

			/// <summary>
			/// Taken from the first slot created, spans included; all slots share the same spans,
			/// so GridRect uses it for every tile.
			/// </summary>
			private Size mTileSize = Size.Empty; // take the first one
			/// <summary>
			/// Rows indexed by the row function's result; rows can differ in length, and a row
			/// number the function never returns stays empty.
			/// </summary>
			private List<Slot>[] mGrid;
			private Dictionary<ISlotHandler, Slot> mGridMap;
			/// <summary>
			/// Slots in the order the input collection enumerated them, so an index here equals the
			/// slot's OrderNumber; ActiveSlotID indexes this list.
			/// </summary>
			private List<Slot> mGridMapById;
			private Slot mActiveSlot;
			private CAnimation mSelectorAnim;
			private Transform2ChangeModifier mSelectorTransform;
			/// <summary>
			/// Tile currently re-added on top of its siblings while its use animation plays; null
			/// when there is none.
			/// </summary>
			private Slot mTopmostSlot;
			/// <summary>
			/// Vertical origin of GridRect: 12 for a four-row grid and 0 otherwise.
			/// </summary>
			private int mGridOffset;
			/// <summary>
			/// Length of the longest row, in tiles.
			/// </summary>
			private int mGridWidth;
			private int mGridHeight;
			private const int ROW_COUNT_FOR_SMALL = 4;
			private const int GRID_OFFSET_FOR_SMALL = 12;

			public BattleActionsGridImpl(ICollection slots, Func<int, int> rowPlacer, string tileAnim, string selectorAnim, string iconsPath, string selectionPath, string progressPath)
			{
                mAnimation = Animations.AniManager.Instantiate("empty_shape");

                OnConstructed();

				bool bGotTileSize = true;
				mGridMap		= new Dictionary<ISlotHandler, Slot>();
				mGridMapById	= new List<Slot>();
				mGridOffset     = 0;
				if (slots != null && rowPlacer != null)
				{
					// The row count comes from the last slot's row, so the row function must give
					// the last index the highest row. Example: seven slots at three per row give
					// rowPlacer(6) = 2 and rowCount = 3.
					int rowCount = rowPlacer(slots.Count - 1) + 1;
					if (rowCount == ROW_COUNT_FOR_SMALL)
					{
						mGridOffset = GRID_OFFSET_FOR_SMALL;
					}
					List<List<Slot>> grid = new List<List<Slot>>();
					int slotId = 0;
					foreach (var slot in slots)
					{
						// Each element must be a distinct ISlotHandler, because the handler
						// becomes the dictionary key below and Dictionary.Add throws on null or
						// duplicate keys.
						ISlotHandler slotHandler = slot as ISlotHandler;
						int row = rowPlacer(slotId);
						// Grows the row list up to the slot's row, so rows may be reached in any
						// order.
						while (grid.Count <= row)
						{
							grid.Add(new List<Slot>());
						}
						// The slot reports the start of its use animation by asking to be brought
						// to front. It reports the end through the second callback, which drops it
						// from the front only if it is still the topmost tile.
						var slotObj = new Slot(slotHandler, slotId, BringToFront, s => { if (mTopmostSlot == s) BringToFront(null); }, TILE_SPAN_X, 
								(rowCount == ROW_COUNT_FOR_SMALL) ? TILE_SPAN_Y_SMALL : TILE_SPAN_Y);
						grid[row].Add(slotObj);
						mGridMap.Add(slotHandler, slotObj);
						mGridMapById.Add(slotObj);
						// bGotTileSize starts true and is cleared after the first slot, so only
						// that slot's size is taken.
						if (bGotTileSize)
						{
							bGotTileSize = false;
							mTileSize = grid[row][0].Size;
						}
						++slotId;
					}
					mGrid = grid.ToArray();
				}
				else
				{
					// A null collection or row function leaves one empty row, so height is 1,
					// width is 0, and lookups find nothing.
					mGrid = new List<Slot>[1];
					mGrid[0] = new List<Slot>();
				}

				// The selector is frozen at speed 0 and hidden until ActiveSlot is set.
				mSelectorAnim = AniManager.Instantiate(selectorAnim);
				mSelectorAnim.ResetAndSetSpeed(0);
				mSelectorAnim.Visible = false;
				mAnimation.AddChildTo(SearchPath.Root, true, mSelectorAnim, true);

				mGridHeight	=	mGrid.Length;
				mGridWidth	=	0;
				for (int rowIt = 0; rowIt < mGrid.Length; ++rowIt)
				{
					mGridWidth = Math.Max(mGridWidth, mGrid[rowIt].Count);
					for (int columnIt = 0; columnIt < mGrid[rowIt].Count; ++columnIt)
					{
						// Tile positions are in tile units, with each row centred on x = 0. A row
						// of three gets x = -1.5, -0.5 and 0.5 and covers [-1.5, 1.5].
						mGrid[rowIt][columnIt].Prepare(mAnimation, tileAnim, 
							new Vector(columnIt - mGrid[rowIt].Count * 0.5f,
								         rowIt)
						);
					}
				}

				// Transform1 will hold the translation to the active slot's centre and Transform2
				// a copy of that slot's wiggle; both start as identity.
				mSelectorTransform = new Transform2ChangeModifier(Matrix2D.identity, Matrix2D.identity);
				mSelectorAnim.Root.CurTransformModifier = mSelectorTransform;
			}

			/// <summary>
			/// Detaches and clears the selector and every tile, then empties both lookups, so later
			/// lookups find no slot.
			/// </summary>
			public override bool Deconstruct()
			{
				if (mSelectorAnim != null)
				{
					mAnimation.DeattachChild(mSelectorAnim.Root);
					mSelectorAnim.Clear();
					mSelectorAnim = null;
				}
				mSelectorTransform = null;
				
				for (int rowIt = 0; rowIt < mGrid.Length; ++rowIt)
				{
					for (int columnIt = 0; columnIt < mGrid[rowIt].Count; ++columnIt)
					{
						mGrid[rowIt][columnIt].Clear();
					}
					mGrid[rowIt].Clear();
				}

				mGridMap.Clear();
				mGridMapById.Clear();

				return base.Deconstruct();
			}

            public override void Update()
			{
                base.Update();

                // Slots update before the selector copy, so the selector takes this frame's wiggle
                // of the active tile.
                for (int rowIt = 0; rowIt < mGrid.Length; ++rowIt)
				{
					for (int columnIt = 0; columnIt < mGrid[rowIt].Count; ++columnIt)
					{
						mGrid[rowIt][columnIt].Update();
					}
				}

				if (mActiveSlot != null && mSelectorTransform != null)
				{
					mSelectorTransform.Transform2 = mActiveSlot.CustomTransform;
				}
			}

			/// <summary>
			/// Sends the previous topmost tile back and brings the given one forward. Null only
			/// sends the previous one back, and passing the current topmost slot does nothing.
			/// </summary>
			private void BringToFront(Slot slot)
			{
				if (slot != mTopmostSlot)
				{
					if (mTopmostSlot != null) mTopmostSlot.BringToBack();
					mTopmostSlot = slot;
					if (mTopmostSlot != null) mTopmostSlot.BringToFront();
				}
			}

            public AnimationObject AnimObject { get { return this; } }
            /// <summary>
            /// Yields slots row by row, left to right, with the column as the index inside the row.
            /// </summary>
            public IEnumerable<SlotInfo> EnumerateSlots()
            {
                for (int row = 0; row < mGrid.Length; ++row)
                    for (int i = 0; i < mGrid[row].Count; ++i)
                    {
                        var slot = mGrid[row][i];
                        yield return new SlotInfo(slot.Handler, row, i, slot.State, slot.Progress);
                    }
            }
			
			public void SetState(ISlotHandler slotHandler, SlotState state, bool showTransitions, float delay)
			{
				Slot slot;
				if (mGridMap.TryGetValue(slotHandler, out slot))
				{
					slot.SetState(state, showTransitions, delay);
				}
			}
			
			/// <summary>
			/// Reports the requested state, which SetState changes at once even when the visual
			/// refresh is delayed; unknown handlers read as Extinct.
			/// </summary>
			public SlotState GetState(ISlotHandler slotHandler)
			{
				Slot slot;
				if (mGridMap.TryGetValue(slotHandler, out slot))
				{
					return slot.State;
				}
				return SlotState.Extinct;
			}
			
			public Rect GetSlotRect(ISlotHandler slotHandler)
			{
				Slot slot;
				if (mGridMap.TryGetValue(slotHandler, out slot))
				{
					// TileRect's x is in row-centred pixels, and adding half the grid width shifts
					// it to start at the grid's left edge. Example: in a 4-wide grid of 164-pixel
					// cells, the first tile of a full row gets -2 × 164 + 328 = 0. Shorter rows
					// stay centred, and y gets no mGridOffset.
					Rect rect = slot.TileRect;
					rect.X += mGridWidth * slot.Size.width / 2; // HACK
					return rect;
				}
				return Rect.Empty;
			}
			
			public void SetProgress(ISlotHandler slotHandler, float progress)
			{
				Slot slot;
				if (mGridMap.TryGetValue(slotHandler, out slot))
				{
					slot.Progress = progress;
				}
			}
			
			public ISlotHandler ActiveSlot
			{
				get { return (mActiveSlot != null) ? mActiveSlot.Handler : null; }
				// A null or unknown handler hides the selector. A known one shows it, restarts its
				// animation from frame 1 and moves it to the slot's centre.
				set 
				{ 
					Slot slot;
					if (value == null || !mGridMap.TryGetValue(value, out slot))
					{
						mActiveSlot = null;
						
						mSelectorAnim.Root.Visible = false;
					}
					else
					{
						mActiveSlot = slot;
						
						mSelectorAnim.Root.Visible = true;
						mSelectorAnim.Root.CurrentFrame = 1;
						mSelectorAnim.Root.Play(Animations.PlayMode.Play, true);
						
						Vector pos = mActiveSlot.Center;
						mSelectorTransform.Transform1 = Matrix2D.Translate(pos);
					}
				}
			}
			
			public int ActiveSlotID
			{
				// -1 means no active slot; any other value must be a valid index into creation
				// order, or the list indexer throws.
				get { return (mActiveSlot != null ? mActiveSlot.OrderNumber : -1); }
				set
				{
					if (value == -1)
					{
						ActiveSlot = null;
					}
					else
					{
						ActiveSlot = mGridMapById[value].Handler;
					}
				}
			}
			
			/// <summary>
			/// Takes a position normalised to the grid, 0..1 on each axis. y picks the row, clamped
			/// to existing rows, and x becomes row-centred tile units. A tile matches when that
			/// value lies in [x, x + 1] of its position, so on a shared edge the left tile wins.
			/// Example: a 4-wide grid and x = 0.6 give 0.4, inside the tile at 0. Returns null when
			/// no tile covers the point.
			/// </summary>
			public ISlotHandler FindSlot(Vector position)
			{
				int rowId		=	(int)(position.y * mGridHeight);
				rowId			=	UnityEngine.Mathf.Clamp(rowId, 0, mGrid.Length - 1);

				float slotX		=	(position.x - 0.5f) * mGridWidth; // within [-0.5 * g_W; 0.5 * g_W]

				for (int i = 0; i < mGrid[rowId].Count; ++i)
				{
					var tilePos = mGrid[rowId][i].TilePosition;
					var dist	= slotX - tilePos.x;
					if (dist >= 0 && dist <= 1)
					{
						return mGrid[rowId][i].Handler;
					}
				}
				return null;
			}

			public Rect GridRect
			{
				get 
				{
					// Example: three full rows of four tiles with 10-pixel spans give 656 × 492 at
					// (-328, 0); a four-row grid uses 6-pixel vertical spans and starts at y = 12.
					Size size = mTileSize;
					size.width *= mGridWidth;
					size.height *= mGridHeight;
					
					return new Rect(-size.width / 2, mGridOffset, size.width, size.height);
				}
			}

			/// <summary>
			/// One tile. It holds the requested state (ExtSlotState) and the state its animation
			/// shows (IntSlotState), and RefreshState plays the change from one to the other.
			/// </summary>
			private class Slot
			{
				/// <summary>
				/// Tile artwork size in pixels; each cell is this plus the span on that axis.
				/// </summary>
				private const float TILE_SIZE = 154;

				private ISlotHandler mSlotHandler = null;
				private float mTileSpanX = TILE_SPAN_X;
				private float mTileSpanY = TILE_SPAN_Y;
				private CAnimation mTileAnim = null;
				private Vector mTilePosition;
				private Transform2ChangeModifier mTransform = null;
				private CAnimation mRootAnim = null;
				private float mProgress = 0;
				/// <summary>
				/// Frame count of the progress symbol, read in Prepare. The first half maps
				/// progress to frames, and the second half mirrors it for decreasing progress.
				/// </summary>
				private int mProgressTotalFrames = -1;
				private StateRefresher mRefresher;
				private int mOrderNumber = -1;
				private System.Action<Slot> mOnSlotResizeBegin;
				private System.Action<Slot> mOnSlotResizeEnd;

				SlotState mExtSlotState = SlotState.Inactive;
				SlotState mIntSlotState = SlotState.Inactive;
				/// <summary>
				/// Requested state; setting it leaves the displayed state alone.
				/// </summary>
				private SlotState ExtSlotState
				{
					get { return mExtSlotState; }
					set 
					{
						mExtSlotState = value;
					}
				}

				/// <summary>
				/// Setting the displayed state also sets the requested one, so the two agree after
				/// any assignment.
				/// </summary>
				private SlotState IntSlotState
				{
					get { return mIntSlotState; }
					set 
					{
						mIntSlotState = value;
						mExtSlotState = value;
					}
				}

				public Slot(ISlotHandler slotHandler, int id, 
					Action<Slot> onResizeBeginHandler, Action<Slot> onResizeEndHandler,
					int tileSpanX, int tileSpanY)
				{
					mSlotHandler = slotHandler;
					mOrderNumber = id;
					mOnSlotResizeBegin = onResizeBeginHandler;
					mOnSlotResizeEnd = onResizeEndHandler;
					mTileSpanX = tileSpanX;
					mTileSpanY = tileSpanY;
				}

				public ISlotHandler Handler { get { return mSlotHandler; } }
				public int OrderNumber { get { return mOrderNumber; } }
				public Size Size { get { return new Size(TILE_SIZE + mTileSpanX, TILE_SIZE + mTileSpanY); } }
				/// <summary>
				/// Cell centre in grid pixels, (x + 0.5) × cell width; the middle tile of a row of
				/// three (x = -0.5) is centred at x = 0.
				/// </summary>
				public Vector Center { get { return new Vector((mTilePosition.x + 0.5f) * (TILE_SIZE + mTileSpanX), (mTilePosition.y + 0.5f) * (TILE_SIZE + mTileSpanY)); } }
				public Vector TilePosition { get { return mTilePosition; } }
				public Rect TileRect { get { return new Rect(mTilePosition.x * Size.width, mTilePosition.y * Size.height, Size.width, Size.height); } }

				/// <summary>
				/// Must run before Update, Progress or any state change, because all of them use
				/// the tile animation created here.
				/// </summary>
				public void Prepare(CAnimation rootAnim, string tileAnim, Vector tilePosition)
				{
					mRootAnim = rootAnim;
					mTilePosition = tilePosition;
					
					mTileAnim = AniManager.Instantiate(tileAnim);
					mTileAnim.ResetAndSetSpeed(0);
					mRootAnim.AddChildTo(SearchPath.Root, true, mTileAnim, true);
					
					Vector pos = new Vector(tilePosition.x * (TILE_SIZE + mTileSpanX), tilePosition.y * (TILE_SIZE + mTileSpanY));
					// Adds half the span on each axis, so the gap is split evenly around the
					// artwork within its cell.
					mTransform = new Transform2ChangeModifier(Matrix2D.Translate(pos.x + mTileSpanX * 0.5f, pos.y + mTileSpanY * 0.5f), Matrix2D.identity);
					mTileAnim.Root.CurTransformModifier = mTransform;

					// Reaching the inactive or active label pauses the icons there.
					mTileAnim.AttachCommand(new SearchPath("abilities.icons"), "inactive", new CommandRTDelegate(delegate(ISymbol s) { s.Play(Animations.PlayMode.Pause, true); return false; }));
					mTileAnim.AttachCommand(new SearchPath("abilities.icons"), "active",   new CommandRTDelegate(delegate(ISymbol s) { s.Play(Animations.PlayMode.Pause, true); return false; } ));
					mTileAnim.FindChild(new SearchPath("abilities.icons")).CurLabel = "inactive";

					// When playback reaches reloaded, the frame settles on closed for a displayed
					// AlmostReady state and on static otherwise. IntSlotState is read when the
					// label is reached, and by then RefreshState has already moved it to the new
					// state.
					mTileAnim.AttachCommand(new SearchPath("abilities"), "reloaded", new CommandRTDelegate(delegate(ISymbol s) 
					{ 
						bool bGray = false, bLock = false, bShowProgress = false;
						ExtractStateFlags(IntSlotState, out bGray, out bLock, out bShowProgress);
						s.CurLabel = bLock ? "closed" : "static"; 
						s.Play(Animations.PlayMode.Pause, false); 
						return false;
					}));
					// Reaching used first tells the grid, so it can drop the tile from the front;
					// the frame then settles the same way as after reloaded.
					mTileAnim.AttachCommand(new SearchPath("abilities"), "used", new CommandRTDelegate(delegate(ISymbol s) 
					{ 
						if (mOnSlotResizeEnd != null)
						{
							mOnSlotResizeEnd(this);
						}
						bool bGray = false, bLock = false, bShowProgress = false;
						ExtractStateFlags(IntSlotState, out bGray, out bLock, out bShowProgress);
						s.CurLabel = bLock ? "closed" : "static"; 
						s.Play(Animations.PlayMode.Pause, false); 
						return false;
					} ));
					mTileAnim.FindChild(new SearchPath("abilities")).CurLabel = "static";

					mProgressTotalFrames = mTileAnim.FindChild(new SearchPath("progress")).TotalFrames;
					mProgress = 0;
					progressFrame = 1;
					
					// Unequal displayed and requested states force this first RefreshState to run.
					// Going from Extinct to Inactive, it shows the progress bar, plays the icons'
					// activate label because grey turns off, and sets the type icons.
					mIntSlotState = SlotState.Extinct;
					mExtSlotState = SlotState.Inactive;
					RefreshState(false);
				}
				
				public void Update()
				{
					// Counts the delay in fixed 1/24-second steps per call, not real time. It then
					// runs the deferred refresh once and drops the refresher.
					if (mRefresher != null && mRefresher.Tick(1/24.0f))
					{
						RefreshState(mRefresher.SlowMode);
						mRefresher = null;
					}
					if (mTransform != null)
					{
						// The wiggle uses the displayed state, so a delayed change does not alter
						// it until the change is shown.
						mTransform.Transform2 = mSlotHandler.Wiggle(IntSlotState, Center);
					}
				}
				
				/// <summary>
				/// The transform is dropped as well, so Update stops calling the handler after
				/// Clear.
				/// </summary>
				public void Clear()
				{
					mSlotHandler = null;
					if (mTileAnim != null)
					{
						mRootAnim.DeattachChild(mTileAnim.Root);
						mTileAnim.Clear();
						mTileAnim = null;
					}
					mTransform = null;
					mRootAnim = null;
				}
				
				/// <summary>
				/// Detaches the tile and re-adds it with false as the second AddChildTo argument,
				/// where BringToBack and Prepare pass true. The re-add runs once the detach
				/// finishes, or at once.
				/// </summary>
				public void BringToFront()
				{
					if (mRootAnim != null && mTileAnim != null)
					{
						mRootAnim.DeattachChild(mTileAnim.Root).WaitForFinishOrRunNow(
							delegate { mRootAnim.AddChildTo(SearchPath.Root, false, mTileAnim, true); });
					}
				}
				
				public void BringToBack()
				{
					if (mRootAnim != null && mTileAnim != null)
					{
						mRootAnim.DeattachChild(mTileAnim.Root).WaitForFinishOrRunNow(
							delegate { mRootAnim.AddChildTo(SearchPath.Root, true, mTileAnim, true); });
					}
				}
				
				public void SetState(SlotState state, bool showTransitions, float delay)
				{
					// Repeating the requested state does nothing, so a pending delayed refresh is
					// not restarted.
					if (ExtSlotState != state)
					{
						ExtSlotState = state;

						// A delay under 1e-5 refreshes now and cancels any pending refresher.
						// Otherwise a new refresher replaces any pending one, so only the latest
						// delay counts.
						if (delay < 1e-5f)
						{
							mRefresher = null;
							RefreshState(showTransitions);
						}
						else
						{
							mRefresher = new StateRefresher(delay, showTransitions);
						}
					}
				}
				
				public SlotState State { get { return ExtSlotState; } }
				public Matrix2D CustomTransform
				{
					get { return (mTransform != null) ? mTransform.Transform2 : Matrix2D.identity; }
				}

				/// <summary>
				/// Maps progress 0..1 onto the first half of the frames, rounding to the nearest
				/// frame. Example: 100 frames give 50 per half, so 0 → 1, 1 → 50, and 0.2 →
				/// (int)(9.8 + 0.5) + 1 = 11.
				/// </summary>
				private int ProgressToFrameId(float progress)
				{
					int leftFrames = mProgressTotalFrames / 2;
					int leftFrameId = (int)(progress * (leftFrames - 1) + 0.5f) + 1;
					return leftFrameId;
				}

				/// <summary>
				/// Reflects a frame into the other half: with 100 frames, 1 ↔ 100 and 11 ↔ 90.
				/// Applying it twice returns the original frame.
				/// </summary>
				private int MirrorProgress(int frameId)
				{
					return mProgressTotalFrames - (frameId - 1);
				}

				public float Progress
				{
					get { return mProgress; }
					set
					{
						// Changes under 1e-5 after clamping are ignored, so repeated sets do not
						// restart the animation.
						float progress = UnityEngine.Mathf.Clamp01(value);
						if (UnityEngine.Mathf.Abs(progress - mProgress) > 1e-5f)
						{
							int newLeftProgFrame = ProgressToFrameId(progress);
							int newRightProgFrame = MirrorProgress(newLeftProgFrame);

							ISymbol progressSymbol = mTileAnim.FindChild(new SearchPath("progress"));
							
							int oldCurFrame = progressSymbol.CurrentFrame;
							int oldLeftFrame = oldCurFrame;
							int oldRightFrame = MirrorProgress(oldCurFrame);

							// Maps the current frame to its first-half equivalent, whichever half
							// it is in.
							int minLeftFrame = UnityEngine.Mathf.Min(oldLeftFrame, oldRightFrame);
							// Pauses when playback reaches progressFrame; the field is read when
							// the command fires, so it always targets the latest value.
							CommandRTDelegate pauseCommand = new CommandRTDelegate(delegate(Animations.ISymbol s) { if (s.CurrentFrame == progressFrame) s.Play(Animations.PlayMode.Pause, true); return true; });
							progressSymbol.Play(Animations.PlayMode.Play, false); // restart
							// Rising progress plays forward through the first half, from the
							// current point to the new frame. Falling progress jumps to the mirror
							// of the current point and plays forward through the second half.
							// Example with 100 frames: going from frame 40 to progress 0.2 starts
							// at 61 and pauses at 90.
							if (minLeftFrame <= newLeftProgFrame)
							{
								progressFrame = newLeftProgFrame;
								mTileAnim.AttachCommand(new SearchPath("progress"), progressFrame, pauseCommand);
								progressSymbol.CurrentFrame = (minLeftFrame);
							}
							else
							{
								progressFrame = newRightProgFrame;
								mTileAnim.AttachCommand(new SearchPath("progress"), progressFrame, pauseCommand);
								progressSymbol.CurrentFrame = MirrorProgress(minLeftFrame);
							}

							mProgress = progress;
						}
					}
				}

				private int progressFrame = 1;

				/// <summary>
				/// Any value outside the four states gives grey and lock.
				/// </summary>
				private static void ExtractStateFlags(SlotState state, out bool bGray, out bool bLock, out bool bShowProgress)
				{
					switch (state)
					{
						case SlotState.Extinct:
							bGray = true; bLock = false; bShowProgress = false;
							break;

						case SlotState.Inactive:
							bGray = false; bLock = false; bShowProgress = true;
							break;

						case SlotState.AlmostReady:
							bGray = false; bLock = true; bShowProgress = false;
							break;

						case SlotState.Ready:
							bGray = false; bLock = false; bShowProgress = false;
							break;

						default:
							bGray = true; bLock = true; bShowProgress = false;
							break;
					}
				}

				/// <summary>
				/// Runs only while the requested and displayed states differ. Flags for both states
				/// drive the progress bar and grey icons, and the displayed state picks the top
				/// frame animation.
				/// </summary>
				private void RefreshState(bool isSlowMode)
				{
					if (ExtSlotState != IntSlotState)
					{
						bool bGray = false, bLock = false, bShowProgress = false;
						ExtractStateFlags(IntSlotState, out bGray, out bLock, out bShowProgress);

						bool bNewGray = false, bNewLock = false, bNewShowProgress = false;
						ExtractStateFlags(ExtSlotState, out bNewGray, out bNewLock, out bNewShowProgress);

						ISymbol progressBar = mTileAnim.FindChild(new SearchPath("progress"));
						if (progressBar != null) progressBar.Visible = bNewShowProgress;

						bool bStateChanged = false;

						ISymbol topFrame = mTileAnim.FindChild(new SearchPath("abilities"));
						if (topFrame != null)
						{
							// Leaving Ready: toward AlmostReady it shows closed at once. In slow
							// mode it brings the tile to front and plays use, whose used label
							// later ends the resize. Otherwise it jumps to used and marks the
							// change as instant.
							if (IntSlotState == SlotState.Ready)
							{
								if (ExtSlotState == SlotState.AlmostReady)
								{
									topFrame.CurLabel = "closed";
									topFrame.Play(Animations.PlayMode.Pause, false);
								}
								else if (isSlowMode)
								{
									if (mOnSlotResizeBegin != null)
									{
										mOnSlotResizeBegin(this);
									}
									topFrame.CurLabel = "use";
									topFrame.Play(Animations.PlayMode.Play, false);
								}
								else
								{
									IntSlotState = ExtSlotState;
									
									topFrame.CurLabel = "used";
									bStateChanged = true;
								}
							}
							else if (IntSlotState == SlotState.Inactive)
							{
								topFrame.CurLabel = "reload";
								topFrame.Play(Animations.PlayMode.Play, false);
							}
							else if (IntSlotState == SlotState.AlmostReady)
							{
								if (ExtSlotState == SlotState.Ready)
								{
									topFrame.CurLabel = "static";
									topFrame.Play(Animations.PlayMode.Pause, false);
								}
								else
								{
									IntSlotState = ExtSlotState;
									
									topFrame.CurLabel = "used";
									bStateChanged = true;
								}
							}
						}

						// Set before the label commands fire, so reloaded and used read the new
						// state.
						IntSlotState = ExtSlotState;

						if (bGray != bNewGray)
						{
							// top gray frame
							ISymbol grayFrame = mTileAnim.FindChild(new SearchPath("abilities.icons"));
							if (grayFrame != null)
							{
								// Instant changes jump the icons to their end label; other changes
								// play the activate or deactivate label.
								if (bStateChanged)
								{
									grayFrame.CurLabel = bNewGray ? "inactive" : "active";
									grayFrame.Play(Animations.PlayMode.Pause, false);
								}
								else
								{
									grayFrame.CurLabel = bNewGray ? "deactivate" : "activate";
									grayFrame.Play(Animations.PlayMode.Play, false);
								}
							}
						}

						RefreshTileType();
					}
				}

				/// <summary>
				/// Shows the handler's type label on both the enabled and the disabled icon, paused
				/// there.
				/// </summary>
				private void RefreshTileType()
				{
					string typeName = mSlotHandler.SlotTypeName;
					
					ISymbol icon_positive = mTileAnim.FindChild(new SearchPath("abilities.icons.icon_enabled"));
					if (icon_positive != null)
					{
						icon_positive.CurLabel = typeName;
						icon_positive.Play(Animations.PlayMode.Pause, true);
					}
					
					icon_positive = mTileAnim.FindChild(new SearchPath("abilities.icons.icon_disabled"));
					if (icon_positive != null)
					{
						icon_positive.CurLabel = typeName;
						icon_positive.Play(Animations.PlayMode.Pause, true);
					}
				}
				
				public override string ToString()
				{
					// Gives the requested state, followed by the displayed one in parentheses
					// while they differ, e.g. Ready(Inactive).
					return (IntSlotState == ExtSlotState) ? ExtSlotState.ToString() : (ExtSlotState.ToString() + "(" + IntSlotState.ToString() + ")");
				}

				private class StateRefresher
				{
					private float mTimeLeft;
					private bool mSlowMode;
					
					public StateRefresher(float delay, bool slowMode)
					{
						mTimeLeft = delay;
						mSlowMode = slowMode;
					}
					
					/// <summary>
					/// Fires on the tick whose step would reach zero. Example: a 0.1-second delay
					/// at 1/24 s per tick leaves about 0.058, then 0.017, and fires on the third
					/// tick.
					/// </summary>
					public bool Tick(float dTime)
					{
						if (mTimeLeft < dTime + 1e-5f)
						{
							mTimeLeft = 0;
							return true;
						}
						else
						{
							mTimeLeft -= dTime;
							return false;
						}
					}
					
					public float TimeLeft { get { return mTimeLeft; } }
					public bool SlowMode { get { return mSlowMode; } }
				}
			}
		}
	}
}
