/*
 * Wraps a CAnimation instance so the rest of the GUI can treat it as a texture rect and an event
 * dispatcher, and defines two event types that carry a label name or a frame position.
 * AnimationObject keeps the instance in mAnimation, which subclasses fill (AnimationObjectImpl
 * does it through AniManager.Instantiate); members that reach mAnimation return an empty, false,
 * null or Fail result when it is null. Each frame, Update advances the animation while playing.
 * PrepareGeometry then combines the caller's matrix with the object's shift, scale and flip, and
 * Draw or DrawTemporary renders it; these last three act only while Visible is true. Listener and
 * dispatch calls are forwarded to an EventDispatcher created in the constructor.
 */
using UnityEngine;

namespace Animations
{
	/// <summary>
	/// Event that carries the name of a label, raised under GameEvent.HeroOnLabel.
	/// </summary>
	public class HeroOnLabelEvent : Logic.Event
	{
		public HeroOnLabelEvent(string eventName) : base(Logic.GameEvent.HeroOnLabel)
		{
			EventName = eventName;
		}

		public string EventName { get; set; }
	}

	/// <summary>
	/// Event that carries a current frame and a total frame count, raised under
	/// GameEvent.HeroOnFrame.
	/// </summary>
	public class HeroOnFrameEvent : Logic.Event
	{
		public HeroOnFrameEvent(int curFrame, int totalFrames) : base(Logic.GameEvent.HeroOnFrame)
		{
			this.curFrame = curFrame;
			this.totalFrames = totalFrames;
		}

		public int curFrame { get; set; }
		public int totalFrames { get; set; }
	}

	public abstract class AnimationObject : ITextureRect,
        Logic.IEventDispatcher
	{
		/// <summary>
		/// The dispatcher is created here, before any subclass constructor runs, so listener calls
		/// are valid as soon as the object exists.
		/// </summary>
		public AnimationObject() : base(-1)
		{
            mEventDispatcher = new Logic.EventDispatcher(this);
		}

        #region IEventDispatcher implementation
	    public int handlersNumber
	    {
	        get
	        {
	            return mEventDispatcher.handlersNumber;
	        }
	    }
        
		public void addEventListener(Logic.GameEvent gameEvent, Logic.EventDispatcher.dispatchHandlerDelegate handler)
	    {
	        mEventDispatcher.addEventListener(gameEvent, handler);
	    }
        
	    public void removeEventListener(Logic.GameEvent gameEvent, Logic.EventDispatcher.dispatchHandlerDelegate handler)
	    {
	        mEventDispatcher.removeEventListener(gameEvent, handler);
	    }

        public bool hasEventListener(Logic.GameEvent gameEvent, Logic.EventDispatcher.dispatchHandlerDelegate handler)
	    {
	        return mEventDispatcher.hasEventListener(gameEvent, handler);
	    }

        public bool hasEventListeners(Logic.GameEvent gameEvent)
	    {
	        return mEventDispatcher.hasEventListeners(gameEvent);
	    }
        
	    public void clearHandlers()
	    {
	        mEventDispatcher.clearHandlers();
	    }
        
	    public void clearHandlers(Logic.GameEvent gameEvent)
	    {
	        mEventDispatcher.clearHandlers(gameEvent);
	    }

        public void dispatchEvent(Logic.Event evt)
	    {
	        mEventDispatcher.dispatchEvent(evt);
	    }

        public void setDispatcherDebugInfo(string info)
	    {
	        mEventDispatcher.setDispatcherDebugInfo(info);
	    }
        #endregion

        #region Implementation of ITextureRect
        /// <summary>
        /// As a texture rect this object reports itself valid but with zero size, no textures, no
        /// alpha compression and empty rects, so it never merges with another rect.
        /// </summary>
        public override bool IsValid
		{
			get { return true; }
		}
		public override int Width
		{
			get { return 0; }
		}
		public override int Height
		{
			get { return 0; }
		}
		public override ITextureProvider Texture
		{
			get { return null; }
		}
		public override ITextureProvider TextureAChannel
		{
			get { return null; }
		}
		public override AlphaCompressionFormat AlphaFormat
		{
			get { return AlphaCompressionFormat.acfNONE; }
		}
		public override bool CanMerge(ITextureRect texRect)
		{
			return false;
		}
		public override Geom2d.Rect TexRect
		{
			get { return Geom2d.Rect.Empty; }
		}
		public override Geom2d.Rect PixelRect
		{
			get { return Geom2d.Rect.Empty; }
		}
		/// <summary>
		/// Casts the wrapped CAnimation to T, so callers reach the animation itself; the result is
		/// null when nothing is constructed or the animation is not a T.
		/// </summary>
		public override T QueryInterface<T>()
		{
			return mAnimation as T;
		}
        public string Name
        {
            get
            {
                // Never returns null, so ToString and other callers always get a string.
                return mName == null ? string.Empty : mName;
            }
            set
            {
                mName = value;
                // Also tags the animation root's dispatcher with the name, but only if an
                // animation already exists; a name set before construction is not passed to the
                // root.
                if (mAnimation != null)
                    mAnimation.Root.setDispatcherDebugInfo(mName);
            }
        }
		#endregion

		protected CAnimation mAnimation = null;

        private bool mAniScriptsExecutionInProgress = false;
        private bool mInAnimationPresenter = false;

        public void AddToAnimationPresenter()
		{
			mInAnimationPresenter = true;
		}
		virtual protected float InternalScale { get { return 1.0f; } }
		virtual protected void OnConstructed()
		{
			if (mAnimation != null && mInAnimationPresenter)
			{
			}
		}
		/// <summary>
		/// Returns true only when there was an animation to clear, so callers can tell whether
		/// anything was released.
		/// </summary>
		virtual public bool Deconstruct()
		{
			if (mAnimation != null)
			{
				mAnimation.Clear();
				mAnimation = null;
				return true;
			}
			return false;
		}
		virtual public void Update()
		{
			// The tick is wrapped in Begin/EndScriptExecution so that code run by commands during
			// the tick can see InScriptExecution as true; subclasses override these hooks to add
			// their own bookkeeping.
			if (mAnimation != null && mIsPlaying)
			{
				BeginScriptExecution();

				mAnimation.Tick();

                EndScriptExecution();
			}
		}

        protected virtual void BeginScriptExecution()
        {
            mAniScriptsExecutionInProgress = true;
        }
        protected virtual void EndScriptExecution()
        {
            mAniScriptsExecutionInProgress = false;
        }
        protected bool InScriptExecution { get { return mAniScriptsExecutionInProgress; } }

		protected float mScale = 1.0f;
		protected bool mFlip = false;
		protected bool mFlipY = false;
		protected float mShiftX = 0;
		protected float mShiftY = 0;
		/// <summary>
		/// Starts false, so a new object draws nothing until Visible is set.
		/// </summary>
		protected bool mVisible = false;
		protected bool mIsPlaying = true;
        /// <summary>
        /// Combines user zoom, subclass scale and mirroring; for example mScale 2, InternalScale 1
        /// and Flip set give -2.
        /// </summary>
        protected float FullScaleX { get { return mScale * InternalScale * (mFlip ? -1.0f : 1.0f); } }
        protected float FullScaleY { get { return mScale * InternalScale * (mFlipY ? -1.0f : 1.0f); } }
        
		virtual public void OnPrepareGeometry()
		{
		}

		public void PrepareGeometry(Animations.Matrix2D userTransform)
		{
			if (mAnimation != null && mVisible)
			{
				OnPrepareGeometry();
				// The object's own translate/scale matrix is multiplied onto the caller's
				// transform each frame, so X, Y, Zoom and the flips take effect on the next
				// PrepareGeometry.
				mAnimation.PrepareGeometry(userTransform.Mult(Animations.Matrix2D.TranslateScale(mShiftX, mShiftY, FullScaleX, FullScaleY)));
			}
		}

		public RenderManager.IJobHandler Draw(RenderTextureRect rTarget)
		{
			if (mAnimation != null && mVisible)
				return mAnimation.Draw(rTarget);
			
			return null;
		}

		public RenderManager.IJobHandler DrawTemporary(int indirection, RenderTextureRect targetRT, bool clearRT, Geom2d.Size targetRTSize)
		{
			if (mAnimation != null && mVisible)
				return mAnimation.DrawTemporary(indirection, targetRT, clearRT, targetRTSize);
			
			return null;
		}

		virtual public bool IsConstructed
		{
			get { return mAnimation != null; }
		}

		public bool Visible
		{
			get { return mVisible; }
			set { mVisible = value; }
		}

		public bool IsPlaying
		{
			get { return mIsPlaying; }
			set { mIsPlaying = value; }
		}

		public bool Flip
		{
			get { return mFlip; }
			set { mFlip = value; }
		}

        public bool FlipY
		{
			get { return mFlipY; }
			set { mFlipY = value; }
		}

		public float X
		{
			get { return mShiftX; }
			set { mShiftX = value; }
		}

		public float Y
		{
			get { return mShiftY; }
			set { mShiftY = value; }
		}

        virtual public float Zoom
        {
			get { return mScale; }
			set { mScale = value; }
		}

        public Geom2d.Vector Position
        {
            get { return new Geom2d.Vector(X, Y); }
        }

        /// <summary>
        /// The three public helpers choose flags for the private overload: TryToGetChildBBox does
        /// not log a missing child, GetChildBBoxNoMasks leaves masks out of the bounds, and the
        /// plain form logs and includes masks.
        /// </summary>
        public Geom2d.Rect TryToGetChildBBox(string childName)
        {
            return GetChildBBox(childName, null, true, false, true);
        }

        public Geom2d.Rect GetChildBBoxNoMasks(string childName)
        {
            return GetChildBBox(childName, null, true, true, false);
        }

		public Geom2d.Rect GetChildBBox(string childName)
		{
			return GetChildBBox(childName, null, true, false, false);
        }

        public Geom2d.Rect GetChildBBox(string childName, bool useFlip)
		{
			return GetChildBBox(childName, null, useFlip, false, false);
        }
        
        private Geom2d.Rect GetChildBBox(string childName, string parentName, bool useFlip, bool excludeMasks, bool allowIncorrectPath)
		{
			if (mAnimation != null)
			{
				ISymbol child = mAnimation.FindChild(new SearchPath(childName, FindChildMode.All));
				if (child != null)
				{
					if (parentName == null)
					{
						// Without a parent, the bounds are taken relative to the root and scaled
						// by InternalScale only, not by Zoom or the shift.
						Geom2d.Rect bbox = child.GetBounds(mAnimation.Root, Animations.Matrix2D.Scale(InternalScale, InternalScale), excludeMasks);
						if (Flip && useFlip)
						{
							// Mirrors the box around x = 0; for example X 10 and Width 20 become X
							// -30, so it still spans the same width on the other side.
							bbox.X = -(bbox.X + bbox.Width);
						}
						return bbox;
					}
					else
					{
						ISymbol parent = mAnimation.FindChild(new SearchPath(parentName, FindChildMode.All));
						if (parent != null)
						{
							// With a parent, the bounds are taken in the parent's space with an
							// identity matrix and no flip; if the parent is missing, the method
							// falls through to Rect.Empty.
							return child.GetBounds(parent, Animations.Matrix2D.identity, excludeMasks);
						}
					}
				}                
				else if (!allowIncorrectPath)
				{
					Log.w("Can't find child " + childName);
				}
			}
			return Geom2d.Rect.Empty;
		}
		
		protected float GetProgress(ISymbol element)
		{
			// Fraction of the timeline played; for example frame 15 of 30 gives 0.5, and a null
			// element gives 0.
			if (element != null)
				return (float)(element.CurrentFrame) / (float)(element.TotalFrames);
			return 0.0f;
		}

		public float RootProgress
		{
			get
			{
				ISymbol element = null;
				if (mAnimation != null)
					element = mAnimation.Root;
				return GetProgress(element);
			}
		}

		public void RestartRoot()
		{
			if (mAnimation != null)
			{
				ISymbol root = mAnimation.FindChild(SearchPath.Root);
				if (root != null)
				{
					// Frame 1 is set before Play so the root restarts from its start rather than
					// resuming.
					root.CurrentFrame = 1;
					root.Play(1, true);
				}
			}
		}

		public void StopRoot()
		{
			if (mAnimation != null)
			{
				ISymbol root = mAnimation.FindChild(SearchPath.Root);
				if (root != null)
					root.Play(0, true);
			}
		}

        public void ResetAndPlay(bool bPlay = true)
        {
            // Speed 1 plays after the reset and speed 0 leaves the animation held.
            if (mAnimation != null)
                mAnimation.ResetAndSetSpeed(bPlay ? 1 : 0);
		}

		public override string ToString()
		{
			if (mAnimation != null)
			{
				string curLabel = null;
				ISymbol root = mAnimation.Root;
				if (root != null && root.Labels != null)
					curLabel = root.Labels.FindNearestLabel(root.CurrentFrame);
				// Produces for example "hero[run]" from the name and the nearest label to the
				// root's current frame, "hero[null]" when there is no label, and "NotConstructed"
				// when no animation exists.
				return (Name ?? GetType().ToString()) + "[" + (curLabel ?? "null") + "]";
			}
			else
			{
				return "NotConstructed";
			}
		}

		public ISymbol Root //! not use outside
		{
            get { return mAnimation != null ? mAnimation.Root : null; }
		}

		public ISymbol FindChild(string path)
		{
			return FindChild(new SearchPath(path, FindChildMode.All));
		}

		public ISymbol FindChild(SearchPath path)
		{
			return mAnimation != null ? mAnimation.FindChild(path) : null;
		}

		public void DeattachChild(ISymbol child)
		{
			if (mAnimation != null)
				mAnimation.DeattachChild(child);
		}

		public bool AttachCommand(SearchPath path, int nFrameId, CommandRTDelegate cmd)
		{
			if (mAnimation != null)
				return mAnimation.AttachCommand(path, nFrameId, cmd);
			
			return false;
		}

		public bool ReplaceAnimation(SearchPath path, CAnimation child)
		{
			if (mAnimation != null)
				return mAnimation.ReplaceAnimation(path, child);

			return false;
		}

        public bool ReplaceAnimation(ISymbol symbolToReplace, CAnimation child)
        {
            if (mAnimation != null)
                return mAnimation.ReplaceAnimation(symbolToReplace, child);

            return false;
        }

        public OperationQuery AddChildTo(SearchPath path, bool addToBack, CAnimation child, bool bDontClearInstance)
        {
            // Fail is returned rather than null when nothing is constructed, so callers can test
            // the result without a null check.
            return mAnimation != null ? mAnimation.AddChildTo(path, addToBack, child, bDontClearInstance) : OperationQuery.Fail;
        }

        public OperationQuery AddChildTo(ISymbol parent, bool addToBack, CAnimation child, bool bDontClearInstance)
        {
            return mAnimation != null ? mAnimation.AddChildTo(parent, addToBack, child, bDontClearInstance) : OperationQuery.Fail;
        }

        public bool ClipEnabled { get { return mAnimation != null ? mAnimation.ClipEnabled : false; } }

        public bool SetClipRect(Geom2d.Rect clipRect)
		{
			return mAnimation != null ? mAnimation.SetClipMask(clipRect) : false;
		}

        Logic.EventDispatcher mEventDispatcher;
        private string mName = null;
	}

	public class AnimationObjectImpl : AnimationObject
	{
		public AnimationObjectImpl(string animationName, bool useClip)
		{
			Construct(animationName, useClip);
		}

		/// <summary>
		/// Any earlier animation is cleared before the new instance replaces it, so reconstructing
		/// does not leave the old one alive.
		/// </summary>
		private void Construct(string animationName, bool useClip)
		{
			if (IsConstructed)
				Deconstruct();
			mAnimation = AniManager.Instantiate(animationName, null, useClip);
			OnConstructed();
		}
	}
}
