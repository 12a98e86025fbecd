/*
 * Wraps a tree of animation symbols so callers can instantiate, play, seek, patch and render it
 * through one object. Construction either clones or adopts a source symbol. InitContent then hangs
 * it under a one-frame parent: a plain parent with a trivial layer, or, when clipping is on, a
 * composed root whose masked layer refers to a mask symbol that SetClipMask resizes. Most public
 * calls first check mRoot and call InitContent(false), which finishes deferred setup once the
 * root's parent is reliable and returns false while an asynchronous remove is pending. Rendering
 * has two phases: PrepareGeometry builds a pooled GeometryTree, then Draw, DrawTemporary or the
 * IInternalRender hooks use it. BakedAnimation renders a source animation into a pooled
 * render-texture tree and shows it as the texture of its own one-frame root.
 */
using static Graphics.BatchedRender;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Linq;

using Geom2d;
using Rect = Geom2d.Rect;
using Animations;

namespace Animations
{
    public class CAnimation : RegisteredObject, IInternalRender
    {
            //GRAPHICS
        GeometryTree			mGeometry;

            //ANIMATION STORAGE
        protected Symbol		mRoot;
        /// <summary>
        /// Layer and parent built by InitContent to host mRoot; Detach restores them, and IsRoot
        /// and RemoveChild compare mRoot.mParent against mParent to tell whether the root still
        /// hangs under this instance.
        /// </summary>
        private Symbol.CLayer   mLayer;
        private Symbol		    mParent;

            //STATE
        private bool			mContentInitialized;

        /// <summary>
        /// Chosen once at construction; clipping instances refuse CopyFrom, ReplaceAnimation and
        /// Detach.
        /// </summary>
        private bool			mUseCliping;
        /// <summary>
        /// Mask symbol whose frame-1 data transform SetClipMask rewrites; it is also handed to
        /// GeometryTree.Construct, and stays null when clipping is off.
        /// </summary>
        private Symbol			mMaskForCliping;

        /// <summary>
        /// Set by RemoveChild on the child while its detach is still in progress; while non-null,
        /// InitContent returns false, so every guarded call on that instance does nothing.
        /// </summary>
        private OperationQuery  mActiveOperation;

        /// <summary>
        /// Passes a null symbol, so the instance starts empty (IsValid false) with
        /// mContentInitialized already true; ExtractChild uses it as a copy target and as its empty
        /// result.
        /// </summary>
        protected CAnimation()
            : this((Symbol)null, true, null, false)
        { }

        /// <summary>
        /// Always instantiates a copy of symbol filtered by criterion, so the caller's symbol tree
        /// is not adopted.
        /// </summary>
        public CAnimation(Symbol symbol, System.Predicate<ISymbol> criterion, bool useCliping)
            : this(symbol, true, criterion, useCliping)
        { }


            //      PRIVATE
        private int			mReplacementPos = -1;
        /// <summary>
        /// Taken from a static counter that is pre-incremented per construction, so the first
        /// instance gets 1; GetHashCode returns it.
        /// </summary>
        private int         mId = ++_IdCount;
        /// <summary>
        /// With bInstantiate false the given symbol is adopted as is; ExtractChild,
        /// ImageList2Animation and BakedAnimation use that path for trees they built or detached.
        /// </summary>
        protected CAnimation(Symbol symbol, bool bInstantiate, System.Predicate<ISymbol> criterion, bool useCliping)
        {
            if (symbol != null)
            {
                if (bInstantiate)
                    mRoot = symbol.Instantiate(criterion);
                else
                    mRoot = symbol;

                mUseCliping = useCliping;

                // If the root's parent is not yet reliable, mContentInitialized stays false and
                // later guarded calls retry the setup.
                InitContent(true);
            }
            else
                mContentInitialized = true;
        }

        private static int _IdCount = 0;


        #region IInternalRender 
        /// <summary>
        /// Does nothing until PrepareGeometry has built a tree.
        /// </summary>
        void IInternalRender.Prepare()
        {
            if (mGeometry != null)
                mGeometry.ScheduleInternalJobs();
        }

        /// <summary>
        /// Only rOptions changes what is drawn here: without the COLORIZE flag the tint handed to
        /// RenderNow is replaced with white.
        /// </summary>
        void IInternalRender.Draw(Rect clipRect, Matrix2D userTransform, Color userColor, RenderOptions rOptions, Matrix2D unitSquareTransform)
        {
            if (mGeometry != null)
            {
                if ((rOptions & RenderOptions.COLORIZE) == 0)
                    userColor = Color.white;
                mGeometry.RenderNow(userColor);
            }
        }
        #endregion
        /// <summary>
        /// Builds the hosting parent once and reports whether the instance can be used right now.
        /// Callers guarantee mRoot is non-null. Initialization waits until mRoot.IsParentReliable,
        /// and the result is false while an operation is pending even after setup is done.
        /// </summary>
        private bool InitContent(bool bCanWait)
        {
            if (!mContentInitialized && mRoot.IsParentReliable)
            {
                if (!mUseCliping)
                {
                    // No-clipping case: a fresh parent gets exactly one child entry pairing the
                    // trivial layer with mRoot.
                    mLayer = new Symbol.TrivialLayer(1, 1);
                    mParent = new Symbol(true);		// Is_Mask = true
                    mParent.mChildren = new List<Symbol.Child>();
                    mParent.mChildren.Add(new Symbol.Child(mLayer, mRoot));

                    // The parent is pinned to frame 1 of 1, matching the one-frame trivial layer.
                    mParent.mCurrentFrame = 1;
                    mParent.TotalFrames = 1;

                    // The root is linked back to the new parent and layer, mirroring the child
                    // entry just added; Detach later restores exactly these two links.
                    mRoot.Layer = mLayer;
                    mRoot.mParent = mParent;
                }
                else
                {
                    // Clipping case: a one-frame composed root whose first child is a mask element
                    // showing the empty texture at identity, followed by mRoot on a masked layer
                    // that references that mask.
                    AniComposer.Root aniroot = new AniComposer.Root(1);
                    AniComposer.Element elm = aniroot.AddChild(1, new Symbol.TrivialLayer(1, 1, true));
                    elm.SetData(1, Matrix2D.identity, AnimationImagesDB.Instance.GetEmptyTexture());
                    mMaskForCliping = elm.SymbolPreview();
                    aniroot.AddChild(mRoot, new Symbol.TrivialMaskedLayer(1, 1, mMaskForCliping));
                    
                    mParent = aniroot.Construct();
                    // mLayer is read back from mRoot after Construct rather than created here.
                    mLayer = mRoot.Layer;

                    // The mask and the root are both reset with speed 0, so the tree starts reset
                    // until Play or ResetAndSetSpeed gives a speed.
                    mMaskForCliping.ResetAndSetSpeed(0);
                }
                mRoot.ResetAndSetSpeed(0);

                mContentInitialized = true;
            }
            return mContentInitialized && mActiveOperation == null;
        }

        public void Clear()
        {
            Clear(true);
        }

        /// <summary>
        /// Releases the prepared geometry and drops every tree reference. Symbol data is released
        /// only when clearAnimations is true; Clear(false) is used where another owner has taken
        /// the tree. mContentInitialized is set true so InitContent never rebuilds on the emptied
        /// instance.
        /// </summary>
        public virtual void Clear(bool clearAnimations)
        {
            if (mGeometry != null)
            {
                mGeometry.Release();
                mGeometry = null;
            }

            if (clearAnimations && mRoot != null)
                mRoot.ReleaseData();
            mRoot = null;
            mLayer = null;
            mParent = null;

            mReplacementPos = -1;
            mContentInitialized = true;
            UserData = null;
        }

        /// <summary>
        /// Clears, then nulls the caller's variable, so a second call through the same variable is
        /// a no-op.
        /// </summary>
        public static void Clear(ref CAnimation anim)
        {
            if (anim != null)
            {
                anim.Clear();
                anim = null;
            }
        }

        /// <summary>
        /// Each non-null element is cleared, then only the caller's array variable is nulled; the
        /// elements remain in the array object itself.
        /// </summary>
        public static void Clear(ref CAnimation[] anims)
        {
            if (anims != null)
            {
                foreach (var anim in anims)
                {
                    if (anim != null) anim.Clear();
                }
                anims = null;
            }
        }

        /// <summary>
        /// Releases data only for a parentless tree root that is a concrete Symbol; returns whether
        /// it did.
        /// </summary>
        public static bool Clear(ISymbol treeRoot)
        {
            if (treeRoot != null && treeRoot.Parent == null)
            {
                var root = treeRoot as Symbol;
                if(root != null)
                {
                    root.ReleaseData();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shares the tree by reference rather than duplicating it. Nothing is copied if either
        /// side clips, and geometry, UserData and the clipping flag are never copied.
        /// </summary>
        void CopyFrom(CAnimation src)
        {
            if (!ClipEnabled && !src.ClipEnabled)
            {
                mRoot = src.mRoot;
                mLayer = src.mLayer;
                mParent = src.mParent;
                mReplacementPos = src.mReplacementPos;
                mContentInitialized = src.mContentInitialized;
            }
        }

        /// <summary>
        /// Maps the unit square onto clipRect through the mask's frame-1 transform. Returns false
        /// when clipping is off or the mask has not been built yet because setup is still deferred.
        /// </summary>
        public bool SetClipMask(Rect clipRect)
        {
            if (mUseCliping && mMaskForCliping != null)
            {
                mMaskForCliping.mData[1].transform = Matrix2D.MapRectToRect(Rect.UnitSquare, clipRect);
                mMaskForCliping.mData[1].Reset();
                return true;
            }
            return false;
        }
        
        public bool IsValid { get { return !(mRoot == null); } }
        /// <summary>
        /// IsReady can be false on a valid instance while InitContent is waiting for a reliable
        /// parent.
        /// </summary>
        public bool IsReady { get { return IsValid && mContentInitialized; } }

        public OperationQuery ActiveOperation { get { return mActiveOperation; } }

        #region ATTRIBUTES
        /// <summary>
        /// Reading with no root gives an empty string; writing null, or writing with no root, is
        /// ignored.
        /// </summary>
        public string Name
        {
            get { return mRoot != null ? mRoot.Name : String.Empty; }
            set
            {
                if (mRoot != null && value != null)
                    mRoot.SharedName = value;
            }
        }

        public  object  UserData { get; set; }
        public bool Visible
        {
            get { return mRoot != null && mRoot.Visible; }
            set { if (mRoot != null) mRoot.Visible = value; }
        }

        public bool ClipEnabled { get { return mUseCliping; } }
        #endregion

        #region ANIMATOR
        /// <summary>
        /// The speed is an sbyte, and bRecursive is passed straight through to the root.
        /// </summary>
        public void Play(sbyte nSpeed, bool bRecursive = true)
        {
            if (mRoot != null && InitContent(false))
                mRoot.Play(nSpeed, bRecursive);
        }

        /// <summary>
        /// True only while the root still points at this instance's own parent; ReplaceAnimation
        /// and AddChildTo relink it elsewhere.
        /// </summary>
        public bool IsRoot { get { return mRoot != null && InitContent(false) ? mRoot.mParent == mParent : false; } }

        public void Play(SearchPath path, sbyte nSpeed, bool bRecursive)
        {
            if (mRoot != null && InitContent(false))
            {
                ISymbol chosen = mRoot.FindChildInSubtree(path);
                if (chosen != null)
                    chosen.Play(nSpeed, bRecursive);
            }
        }
        /// <summary>
        /// Unlike most members this does not run InitContent; only a strictly positive label
        /// position counts as present.
        /// </summary>
        public bool IsLabelExists(string sLabel)
        {
            return mRoot != null ? mRoot.FindLabel(sLabel) > 0 : false;
        }
        /// <summary>
        /// A missing label (-1) or a missing root falls back to frame 1; any other FindLabel
        /// result, 0 included, is returned unchanged.
        /// </summary>
        public int GetLabelPosition(string sLabel)
        {
            int nRes = mRoot != null ? mRoot.FindLabel(sLabel) : -1;

            if (nRes == -1)
                nRes = 1;  // 1 is the first frame
			return nRes;
        }

        /// <summary>
        /// The int is cast unchecked to sbyte, so values outside -128..127 wrap; for example 200
        /// becomes -56.
        /// </summary>
        public void ResetAndSetSpeed(int nSpeed)
        {
            if (mRoot != null && InitContent(false))
                mRoot.ResetAndSetSpeed((sbyte)nSpeed);
        }
        public void GoToFrame(int nFrame)
        {
            if (mRoot != null && InitContent(false))
                mRoot.GoToFrame(nFrame);
        }
        public void GoToFrame(string sLabel)
        {
            if (mRoot != null && InitContent(false))
                mRoot.GoToFrame(sLabel);
        }
        /// <summary>
        /// A path that matches nothing makes this and the other path-based seeks silently do
        /// nothing.
        /// </summary>
        public void GoToFrame(SearchPath path, int nFrame)
        {
            if (mRoot != null && InitContent(false))
            {
                ISymbol ch = mRoot.FindChildInSubtree(path);
                if (ch != null)
                    ch.GoToFrame(nFrame);
            }
        }
        public void GoToFrame(SearchPath path, string sLabel)
        {
            if (mRoot != null && InitContent(false))
            {
                ISymbol ch = mRoot.FindChildInSubtree(path);
                if (ch != null)
                    ch.GoToFrame(sLabel);
            }
        }

        /// <summary>
        /// Returns null both when the path matches nothing and when the instance is not ready.
        /// </summary>
        public ISymbol FindChild(SearchPath path)
        {
            Symbol chosen = null;
            if (mRoot != null && InitContent(false))
                chosen = mRoot.FindChildInSubtree(path);
            return chosen;
		}

		/// <summary>
		/// Unlike FindChild, this exposes the root even before setup has finished.
		/// </summary>
		public ISymbol Root
		{
			get { return mRoot; }
		}

		public void Tick()
        {
            if (mRoot != null && InitContent(false))
                mRoot.Tick();
        }
        /// <summary>
        /// Each step rechecks readiness through Tick; a count of zero or less does nothing.
        /// </summary>
        public void Tick(int nCount)
        {
            for (int i = 0; i < nCount; ++i)
                Tick();
        }
        #endregion

        #region INFO

        public bool IsExists(SearchPath path)
        {
            bool bResult = false;
            if (mRoot != null && InitContent(false))
            {
                ISymbol tmp = mRoot.FindChildInSubtree(path);
                if (tmp != null)
                    bResult = true;
            }
            return bResult;
        }
        /// <summary>
        /// Returns the matched symbol's TotalFrames, or 0 when not found or not ready.
        /// </summary>
        public int Length(SearchPath path)
        {
            int nResult = 0;
            if (mRoot != null && InitContent(false))
            {
                ISymbol tmp = mRoot.FindChildInSubtree(path);
                if (tmp != null)
                    nResult = tmp.TotalFrames;
            }
            return nResult;
        }
        #endregion


        #region COMMANDS
        /// <summary>
        /// The label is resolved inside the matched symbol, not the root, and whatever FindLabel
        /// returns for a missing label is passed on unchanged.
        /// </summary>
        public bool AttachCommand(SearchPath path, string sLabel, CommandRTDelegate cmd)
        {
            bool bResult = false;
            if (mRoot != null && InitContent(false))
            {
                Symbol root = mRoot.FindChildInSubtree(path);
                if (root != null)
                    bResult = root.AttachCommand(cmd, root.FindLabel(sLabel));
            }
            return bResult;
        }
        public bool AttachCommand(SearchPath path, int nFrameId, CommandRTDelegate cmd)
        {
            bool bResult = false;
            if (mRoot != null && InitContent(false))
            {
                Symbol root = mRoot.FindChildInSubtree(path);
                if (root != null)
                    bResult = root.AttachCommand(cmd, nFrameId);
            }
            return bResult;
        }

        /// <summary>
        /// Returns false when not ready or not found; otherwise it is the matched symbol's own
        /// result.
        /// </summary>
        public bool DetachCommand(SearchPath path, int nFrameId, int cmdId)
        {
            bool bResult = false;
            if (mRoot != null && InitContent(false))
            {
                Symbol root = mRoot.FindChildInSubtree(path);
                if (root != null)
                    bResult = root.DetachCommand(cmdId, nFrameId);
            }
            return bResult;
        }
        #endregion

        #region PATCH
        /// <summary>
        /// When the path matches nothing, root is null, and the overload below returns false.
        /// </summary>
        public bool ReplaceAnimation(SearchPath path, CAnimation animation)
        {
            bool bResult = false;
            if (mRoot != null && InitContent(false) && animation.mRoot != null && animation.InitContent(false))
            {
                Symbol root = mRoot.FindChildInSubtree(path);
                
                bResult = ReplaceAnimation(root, animation);
            }
            return bResult;
        }
        /// <summary>
        /// For a non-root target, the donor's root is stored as replacedSymbol on the target's
        /// entry in its parent, while the target stays in place. The donor root takes that entry's
        /// parent and layer and records the index so Detach can undo it. For example, target at
        /// child 2 of P gives P.mChildren[2].replacedSymbol = donor root and donor mReplacementPos
        /// = 2.
        /// </summary>
        public bool ReplaceAnimation(ISymbol symbolToReplace, CAnimation animation)
        {
            if (mRoot != null && InitContent(false) && animation.mRoot != null && animation.InitContent(false) &&
                !ClipEnabled && !animation.ClipEnabled)
            {
                var root = symbolToReplace as Symbol;
                if (root != null)
                {
                    if (root != mRoot)
                    {
                	    Symbol parent	= root.mParent;
			            short nIndex	= parent.GetChildId(root);
			            parent.mChildren[nIndex].replacedSymbol = animation.mRoot;

                        animation.mRoot.mParent = parent;
                        animation.mRoot.Layer = parent.mChildren[nIndex].layer;
                        animation.mReplacementPos = nIndex;
                    }
                    else
                    {
                        // Replacing the whole root takes over the donor's tree, and the donor is
                        // then cleared without releasing the symbols this instance now holds. If either side clips,
                        // the call has already been refused above, so CopyFrom here always copies.
                        CopyFrom(animation);
                        animation.Clear(false);
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Reverses a ReplaceAnimation on the donor side: it empties the host entry at the stored
        /// index and relinks the root to this instance's own parent and layer.
        /// </summary>
        public bool Detach()
        {
            if (mRoot != null && InitContent(false) &&
                mReplacementPos != -1 && !ClipEnabled)
            {
                mRoot.mParent.mChildren[mReplacementPos].replacedSymbol = null;
                
                mRoot.mParent = mParent;
                mRoot.Layer = mLayer;
                mReplacementPos = -1;
                return true;
            }
            return false;
        }
        public bool IsAttached()
        {
            return mRoot != null && InitContent(false) && !(mReplacementPos == -1);
        }
        #endregion

        #region CHILDREN MANAGEMENT

        /// <summary>
        /// If the path resolves to the root itself, the whole instance is cleared, with its data
        /// released; otherwise only the matched symbol's children are erased.
        /// </summary>
        public bool ClearAllChildren(SearchPath path)
        {
            if (mRoot != null && InitContent(false))
            {
                Symbol root = mRoot.FindChildInSubtree(path);

                if (root != null)
                {
                    if (root == mRoot)
                        Clear();
                    else
                        root.EraseChildren();

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new instance owning the matched subtree, or an empty instance when nothing
        /// matches. A non-root child is detached from its parent and adopted without cloning. For
        /// the root, ownership moves through CopyFrom.
        /// </summary>
        public CAnimation ExtractChild(SearchPath path)
        {
            if (mRoot != null && InitContent(false))
            {
                Symbol child = mRoot.FindChildInSubtree(path);
                if (child != null)
                {
                	CAnimation tmp = new CAnimation();
                	if(child == mRoot)
                	{
						tmp.CopyFrom(this);
						// If CopyFrom copied (neither side clips), tmp is valid and Clear(false)
						// keeps the symbols tmp now holds; if it copied nothing, this instance's
						// tree is released and tmp is returned empty.
						Clear(!tmp.IsValid);
						return tmp;
                	} else {
	                    child.DeattachMe();
		                return new CAnimation(child, false, null, false);
	                }
                }
            }

            return new CAnimation();
        }

        public OperationQuery DeattachChild(SearchPath path)
        {
            if (mRoot != null && InitContent(false))
            {
                Symbol child = mRoot.FindChildInSubtree(path);
                if (child != null)
                   return DeattachChild(child);
            }
            return OperationQuery.Fail;
        }
        /// <summary>
        /// Refuses the root itself and non-Symbol arguments with Fail; otherwise returns the
        /// symbol's own detach operation.
        /// </summary>
        public OperationQuery DeattachChild(ISymbol child)
        {
            if (mRoot != null && InitContent(false))
            {
                var root = child as Symbol;
                if (root != null && root != mRoot)
                    return root.DeattachMe();
            }
            return OperationQuery.Fail;
        }

        /// <summary>
        /// Acts only when the child's root has been attached away from the child's own parent. Once
        /// the detach finishes, immediately or in the callback, the root is relinked to that
        /// parent. While it runs, the child's mActiveOperation blocks every guarded call on the
        /// child.
        /// </summary>
        public OperationQuery RemoveChild(CAnimation child)
        {
            if (mRoot != null && InitContent(false) && child.mRoot != null && child.InitContent(false) &&
                (child.mRoot.mParent != child.mParent))
            {
                // remove child from current parent
                var removeOperation = DeattachChild(child.mRoot);

                if (removeOperation.Progress == OperationQuery.ProgressState.INPROGRESS)
                {
                    child.mActiveOperation = removeOperation;
                    removeOperation.WaitForFinish(() =>
                    {
                        child.mActiveOperation = null;
                        // The child may have been cleared before the operation finished, so the
                        // root is rechecked.
                        if (child.mRoot != null)
                            child.mRoot.mParent = child.mParent;
                    });
                }
                else
                    child.mRoot.mParent = child.mParent;

                return removeOperation;
            }
            return OperationQuery.Fail;
        }

        /// <summary>
        /// The child's parent link is cut before AttachChild. Unless bDontClearInstance is set, the
        /// child wrapper is then cleared without releasing symbols, so the tree belongs to the
        /// target and the wrapper becomes invalid. A kept wrapper lets RemoveChild take the tree
        /// back later.
        /// </summary>
        public OperationQuery AddChildTo(ISymbol parent, bool addToBack, CAnimation child, bool bDontClearInstance)
        {
            if (mRoot != null && InitContent(false) && child.mRoot != null && child.InitContent(false) && parent != null)
            {
                child.mRoot.mParent = null;

                OperationQuery attachQuery = (parent as Symbol).AttachChild(child.mRoot, addToBack);

                if (!bDontClearInstance)
                    child.Clear(false); // clear instance only

                return attachQuery;
            }
            return OperationQuery.Fail;
        }
        /// <summary>
        /// A path that matches nothing yields a null parent, which the overload turns into Fail.
        /// </summary>
        public OperationQuery AddChildTo(SearchPath path, bool addToBack, CAnimation child, bool bDontClearInstance)
        {
            if (mRoot != null && InitContent(false) && child.mRoot != null && child.InitContent(false))
            {
                Symbol parent = mRoot.FindChildInSubtree(path);
                return AddChildTo(parent, addToBack, child, bDontClearInstance);
            }
            return OperationQuery.Fail;
        }

        public bool BringToFront(ISymbol symbol)
        {
            if (mRoot != null && InitContent(false))
            {
                var op = symbol as Symbol;
                if (op != null)
                    return op.BringToFront();
            }
            return false;
        }

        #endregion

        //
        //	Do TOPdown action
        public bool DoAction(SymbolAction action)
        {
            return DoAction(action, TraverseType.AttachedOrMainNodes);
        }
        /// <summary>
        /// Walks the tree from the root, passing 0 and true along with the traversal type. Returns
        /// true once dispatched, whatever the action does.
        /// </summary>
        public bool DoAction(SymbolAction action, TraverseType traverseType)
        {
            if (mRoot != null && InitContent(false) && action != null)
            {
                mRoot.DoAction(action, 0, true, traverseType);
                return true;
            }
            return false;
        }




        /// <summary>
        /// Rebuilds the render tree from the current animation state on every call, releasing the
        /// previous one first. The mask is passed along, null when clipping is off. Draw,
        /// DrawTemporary and the IInternalRender hooks draw nothing until this has run.
        /// </summary>
        public void PrepareGeometry(Matrix2D mUserTransform)
        {
            if (mRoot != null && InitContent(false))
            {
                if (mGeometry != null)
                    mGeometry.Release();
                mGeometry = ObjectsPool<GeometryTree>.Instance.Allocate();
                mGeometry.Construct(mRoot, mUserTransform, ColorTransform.VoidTransform, true, mMaskForCliping);
            }
        }

        /// <summary>
        /// Returns null when not ready or when no geometry has been prepared.
        /// </summary>
        public RenderManager.IJobHandler Draw(global::RenderTextureRect rTarget)
        {
            if (mRoot != null && InitContent(false) && mGeometry != null)
                return mGeometry.ScheduleDraw(rTarget);
            return null;
        }

        /// <summary>
        /// The geometry is handed to a temporal draw and this instance drops its reference without
        /// releasing it. A later Clear therefore won't release it, and PrepareGeometry must run
        /// again before the next draw.
        /// </summary>
        public RenderManager.IJobHandler DrawTemporary(int indirection, global::RenderTextureRect targetRT, bool clearRT, Size targetRTSize)
        {
            RenderManager.IJobHandler hHandle = null;
            if (mRoot != null && InitContent(false) && mGeometry != null)
            {
                hHandle = mGeometry.ScheduleTemporalDraw(indirection, targetRT, clearRT, targetRTSize);
                mGeometry = null;
            }
            return hHandle;
        }

        //       DEBUG INFO
        public override string ToString()
        {
            if (mRoot != null && InitContent(false))
                return mRoot.ToString();
            return "NULL";
        }
        public override int GetHashCode()
        {
            return mId;
        }

        /// <summary>
        /// Prints the tree with a single-space indent, or a fixed marker when there is no root or
        /// the instance is not ready.
        /// </summary>
        public string DumpChildren()
        {
            if (mRoot != null && InitContent(false))
            {
                StringBuilder res = new StringBuilder();
                mRoot.Print(" ", res);
                return res.ToString();
            }
            return "[ NULL or INVALID ]";
        }

	     //       DEBUG INFO BEGIN
        public UnityEngine.GameObject  BuildDebugTree()
        {
            // Builds a GameObject hierarchy mirroring the symbol tree for inspection; unlike most
            // calls it skips InitContent.
            if (mRoot != null)
            {
                return BuildDebugTree(mRoot);
            }
            return null;
        }
        /// <summary>
        /// One node per child entry, with layer data evaluated at the parent's current frame; the
        /// regular symbol is nested under a "1: " prefix and any replacement symbol under "2: ".
        /// </summary>
        private UnityEngine.GameObject BuildDebugTree(Symbol.Child child, int parentFrame)
        {
            GameObject ret = new GameObject("< " + child.ToString() + " >");
            AnimationLayerInfo info = ret.AddComponent<AnimationLayerInfo>();
            info.Position = child.layer.Position;
            info.Length = child.layer.Length;
            info.IsMask = child.layer.IsMask;
            info.BlendMode = child.layer.Blending;
            info.Transform = child.layer.Transform(parentFrame).ToString();
            info.ColorTransform = child.layer.GetColorTransform(parentFrame).ToString();

            GameObject g = BuildDebugTree(child.symbol);
            g.transform.parent = ret.transform;
            g.name = "1: " + g.name;
            if (child.replacedSymbol != null)
            {
                g = BuildDebugTree(child.replacedSymbol);
                g.name = "2: " + g.name;
                g.transform.parent = ret.transform;
            }

            return ret;
        }
        /// <summary>
        /// Names each node as Name#frame (ID) and stores -1 as the texture id when there is none.
        /// It recurses through the child iterator, passing the current frame so child layers show
        /// the state being displayed.
        /// </summary>
        private UnityEngine.GameObject BuildDebugTree(Symbol root)
        {
            GameObject ret = new GameObject(root.Name + "#" + root.CurrentFrame + " (" + root.ID + ")");
            AnimationSymbolInfo info = ret.AddComponent<AnimationSymbolInfo>();
            info.CurrentFrame = root.CurrentFrame;
            info.Transform = root.Transform.ToString();
            info.ColorTransform = root.GetColorTransform.ToString();
            info.FullTransform = root.FullTransform.ToString();
            info.TextureId = root.Texture != null ? root.Texture.ImageId : -1;
            info.ScaleX = root.ScaleX;
            info.ScaleY = root.ScaleY;
            info.LocalBounds = root.GetBounds(true).ToString();
            info.GlobalBounds = root.GetBounds(root.Root, Matrix2D.identity, true).ToString();
            info.TransformModifier = (root.CurTransformModifier != null ? root.CurTransformModifier.ToString() : "null");

            var it = root.GetChildIterator();
            while(it.MoveNext())
            {
                var child = it.GetChild();
                GameObject childObj = BuildDebugTree(child, root.CurrentFrame);
                childObj.transform.parent = ret.transform;
            }
            return ret;
        }
        //             DEBUG INFO END

        public static CAnimation ImageList2Animation(List<Graphics.ImageRect> geometry, Matrix2D transform)
        {
            // Defaults to releasing and emptying the input list after conversion.
            return ImageList2Animation(geometry, transform, true);
    	}

        /// <summary>
        /// Builds a one-frame root named geometry with one child symbol per image. Each child's
        /// frame-1 texture is a glyph made from the image, and its layer places it at the image
        /// position combined with transform.
        /// </summary>
        public static CAnimation ImageList2Animation(List<Graphics.ImageRect> geometry, Matrix2D transform, bool clearGeometry)
        {
            Symbol root = new Symbol("geometry", 1);

            bool bScaleDown = GuiScreenInfo.IsHdText();

            int nTotal = geometry.Count;
            for (int i = 0; i < nTotal; ++i)
            {
                Graphics.ImageRect pImage = geometry[i];

                Symbol ch = new Symbol("element" + i, 1);
                ch.mData[1].texture = new TextureTextGlyph(pImage);
                root.AttachChild(ch);

                Symbol.CLayer.ChangebleData chdata = new Symbol.CLayer.ChangebleData();
                // When IsHdText is false, the placement also carries a scale of 2 on both axes;
                // for example, an image at (5,3) gets TranslateScale(5,3,2,2) before being
                // multiplied into transform.
                if (bScaleDown)
                {
                    chdata.Transform = transform.Mult(Matrix2D.Translate(pImage.Position.x, pImage.Position.y));
                }
                else
                {
                    chdata.Transform = transform.Mult(Matrix2D.TranslateScale(pImage.Position.x, pImage.Position.y, 2, 2));
                }

                ch.SetLayer(new Symbol.CLayer(chdata));
            }

            // Releasing happens only after every glyph texture and layer has been built from the
            // images.
            if (clearGeometry)
            {
                for (int i = 0; i < geometry.Count; i++)
                {
                    geometry[i].Release();
                }
                geometry.Clear();
            }

            // The built root is adopted rather than instantiated, so the new instance owns this
            // exact tree.
            return new CAnimation(root, false, null, false);
        }
    }
    public class BakedAnimation : CAnimation
    {
        /// <summary>
        /// The root is adopted and has a single frame; Bake and ClearBake only ever touch its
        /// frame-1 data.
        /// </summary>
        public BakedAnimation(): base(new Symbol("baked_anim", 1), false, null, false) { }

        /// <summary>
        /// The bake is released before base.Clear nulls mRoot, since ClearBake finds the texture
        /// through mRoot.
        /// </summary>
        public override void Clear(bool clearAnimations)
        {
            ClearBake();
            base.Clear(clearAnimations);
        }
        /// <summary>
        /// Does nothing if src is invalid. When src's root has a parent and a CLayer, the inverses
        /// of that layer's transform and color at the parent's current frame cancel its placement.
        /// External scale is then appended, and a pooled BakedTree is built and scheduled with a
        /// null target. Its texture is shown on the root with the baked blend mode.
        /// </summary>
        public void Bake(CAnimation src, float externalScaleX, float externalScaleY)
        {
            if (src.IsValid)
            {
                // Any previous bake is released first, so its pooled tree is returned before a new
                // one is allocated.
                ClearBake();

                Matrix2D stateMatrix = Matrix2D.identity;
                ColorTransform stateColor = ColorTransform.VoidTransform;
                if (src.Root.Parent != null)
                {
                    var lay = src.Root.GetLayer as Symbol.CLayer;
                    if (lay != null)
                    {
                        stateMatrix = lay.Transform(src.Root.Parent.CurrentFrame).Invert;
                        stateColor = lay.GetColorTransform(src.Root.Parent.CurrentFrame).Invert;
                    }
                }
                stateMatrix.AddScaleRight(externalScaleX, externalScaleY);


                var bakedTree = ObjectsPool<BakedTree>.Instance.Allocate();
                bakedTree.Construct(src.Root as Symbol, stateMatrix, stateColor, false, null);
                bakedTree.ScheduleDraw(null);
                mRoot.CurBlendModeModifier = new BlendModeModifier(BlendMode._baked_blend);

                mRoot.mData[1].texture = bakedTree;
                // The shift is divided by the external scale because scaleX and scaleY are applied
                // separately; for example, shift (40,20) at scale 2,2 becomes translate (20,10)
                // with scale 2.
                mRoot.mData[1].transform = Matrix2D.Translate(bakedTree.Shift.x / externalScaleX,
                                                            bakedTree.Shift.y / externalScaleY);
                mRoot.mData[1].scaleX = externalScaleX;
                mRoot.mData[1].scaleY = externalScaleY;
                // Reset follows the writes to frame-1 data, as in SetClipMask and ClearBake.
                mRoot.mData[1].Reset();
            }
        }

        /// <summary>
        /// Releases the frame-1 texture only when it is a BakedTree, but nulls whatever texture is
        /// there.
        /// </summary>
        public void ClearBake()
        {
            if (IsValid && mRoot.mData[1].texture != null)
            {
                BakedTree tmp = mRoot.mData[1].texture as BakedTree;
                if (tmp != null)
                {
                    tmp.Release();
                }
                mRoot.mData[1].texture = null;
                mRoot.mData[1].Reset();
            }
        }

        /// <summary>
        /// Renders into BAKEDBLEND render textures, returns itself to its pool in ClearInstance,
        /// and forwards texture queries to dstTexture, answering invalid, 0, -1 or empty until that
        /// target exists.
        /// </summary>
        class BakedTree : GeometryTree, ObjectsPool<BakedTree>.ICollectable
        {
            public override RenderTextureRect RTProducer(int width, int height, String name)
            {
                return RenderManager.Instance.GetRenderTextureRect(RTClass.BAKEDBLEND_RT, width, height, name);
            }
            protected override void ClearInstance()
            {
                ObjectsPool<BakedTree>.Instance.Free(this);
            }

            #region ObjectsPool.ICollectable members
            /// <summary>
            /// Pairs with PrepareForCollection: reviving the reference count and clearing
            /// mCollected make a pooled tree usable again.
            /// </summary>
            public void RestoreAfterCollection()
            {
                base._ReviveRefCount();
                mCollected = false;
            }
            public void PrepareForCollection()
            {
                mCollected = true;
            }
            public bool IsCollected { get { return mCollected; } }
            #endregion
            #region ITextureRect interface
            /// <summary>
            /// Merges only with another BakedTree, and only when the base check accepts both
            /// underlying textures.
            /// </summary>
            public override bool CanMerge(ITextureRect texRect)
            {
                if (texRect != null)
                {
                    BakedTree rTex = texRect as BakedTree;
                    if (rTex != null)
                        return base.CanMerge(Texture, rTex.Texture);
                }
                return false;
            }
            #endregion
            #region ITextureProvider impl
            public override bool IsValid { get { return dstTexture != null; } }
            public override int Width { get { return dstTexture != null ? dstTexture.Width : 0; } }
            public override int Height { get { return dstTexture != null ? dstTexture.Height : 0; } }
            public override int ImageId { get { return dstTexture != null ? dstTexture.ImageId : -1; } }
            public override Rect PixelRect { get { return dstTexture != null ? dstTexture.PixelRect : Rect.Empty; } }
            public override ITextureProvider Texture { get { return dstTexture != null ? dstTexture.Texture : null; } }
            public override Rect TexRect { get { return dstTexture != null ? dstTexture.TexRect : Rect.Empty; } }
            public override string StrDesc { get { return base.StrDesc + "\n-BakedTree"; } }
            #endregion
        }
    }
}
