/*
 * Plays a named animation object inside a GUI widget and gets it on screen in one of three render
 * modes. In ToImage the animation is drawn into an offscreen render texture, and that texture is
 * added as static geometry. In ToScreen24 the animation object itself is added as geometry and
 * drawn from OnFixedUpdate. In ToScreenRealtime it is also added as geometry, but each
 * UpdateGeometry call queues DrawAnimation as a thread-pool task. The animation object is created
 * lazily by property setters or SetupResources, and constructed once after the widget is
 * constructed. OnFixedUpdate advances it, plays "snd_" label sounds and fires a one-shot finish
 * callback; a LOD-driven freeze policy switches to image mode and stops advancing, and
 * ReplaceImage swaps a symbol's frame textures.
 */
using UnityEngine;
using System;
using Geom2d;
using Graphics;
using Common.Logger;
using Animations;
using static Animations.Symbol;
using Rect = Geom2d.Rect;

namespace Gui
{
[TypeName("flash_anim")]
public class AnimationWidget :
    CanvasElementWidget, IStaticGeometrySource, IDynamicGeometrySource
{
    /// <summary>
    /// The setter only stores the name; CreateAnimationObject reads it, so a change made after the
    /// animation object exists does not reach that object.
    /// </summary>
    [Bind("animation")]
    public string Animation
    {
        get { return mAnimationName; }
        set
        {
            mAnimationName = value;
        }
    }
    /// <summary>
    /// Like Animation, this is read only when CreateAnimationObject builds the object.
    /// </summary>
    [Bind("use_clip")]
    public bool UseClip
    {
        get { return mUseCliping; }
        set { mUseCliping = value; }
    }

    protected enum RenderMode
    {
        ToScreen24,
        ToScreenRealtime,
        ToImage,
    }
    /// <summary>
    /// Unrecognised strings are ignored on set, so the current mode is kept.
    /// </summary>
    [Bind("render_mode")]
    public string CurRenderMode
    {
        get
        {
            switch(mRenderMode)
            {
                case RenderMode.ToImage:
                    return "image";
                case RenderMode.ToScreen24:
                    return "screen24";
                case RenderMode.ToScreenRealtime:
                    return "screen_realtime";
            }
            return string.Empty;
        }
        set
        {
            switch(value)
            {
                case "image": SetRenderMode(RenderMode.ToImage); break;
                case "screen24": SetRenderMode(RenderMode.ToScreen24); break;
                case "screen_realtime": SetRenderMode(RenderMode.ToScreenRealtime); break;
            }
        }
    }

    /// <summary>
    /// Leaving ToImage frees the render texture and any pending render job, which the other modes
    /// do not use. Entering ToImage allocates nothing here; the IsValidResources check in the next
    /// DrawAnimation does that. InvalidateView makes CreateGeometry run again with the source that
    /// matches the new mode.
    /// </summary>
    protected void SetRenderMode(RenderMode renderMode)
    {
        if(renderMode != mRenderMode)
        {
            if(mRenderMode == RenderMode.ToImage) ReleaseResources();

            mRenderMode = renderMode;
            InvalidateView();
        }
    }

    /// <summary>
    /// The getter reports 1 while there is no animation object; the setter creates the object
    /// first, so a bound value applied before construction is still kept.
    /// </summary>
    [Bind("zoom")]
    public float Zoom
    {
        get
        {
            if(mAnimation == null) return 1;
            return mAnimation.Zoom;
        }
        set
        {
            InitAnimationObject();
            if(mAnimation != null) mAnimation.Zoom = value;
        }
    }

    [Bind("position")]
    public Vector AnimationPosition
    {
        get
        {
            if(mAnimation == null) return Vector.Empty;
            return mAnimation.Position;
        }
        set
        {
            InitAnimationObject();
            if(mAnimation != null)
            {
                mAnimation.X = value.x;
                mAnimation.Y = value.y;
            }
        }
    }
    
    [Bind("flip")]
    public bool Flip
    {
        set
        {
            InitAnimationObject();
            mAnimation.Flip = value;
        }
    }

    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            base.Visible = value;
            if(mAnimation != null) mAnimation.Visible = value;
        }
    }

    public AnimationWidget()
    {
    }

    /// <summary>
    /// In ToImage the texture is added only after a first draw has set mIsImageValid, so an undrawn
    /// texture is never shown; the other modes pass the animation object itself.
    /// </summary>
    void IStaticGeometrySource.CreateGeometry(IStaticGeometryBuffer geometry, Animations.Matrix2D transform)
    {
        if (mRenderMode == RenderMode.ToImage)
        {
            if (IsImageReady)
                geometry.AddImage(transform.ApplyTo(LocalRect), mRenderTexture);
        }
        else
        {
            geometry.AddImage(transform.ApplyTo(LocalRect), mAnimation);
        }
    }

    /// <summary>
    /// Only ToScreenRealtime draws from here, passing this widget as the task parameter; the other
    /// modes draw in OnFixedUpdate.
    /// </summary>
    void IDynamicGeometrySource.UpdateGeometry(IDynamicGeometryBuffer geometry, Animations.Matrix2D transform)
    {
        if (mRenderMode == RenderMode.ToScreenRealtime)
        {
            CustomThreadPool.Instance.AddUnityTask(new __Task(), this);
        }
    }

    public Animations.AnimationObject AnimObject
    {
        get { return mAnimation; }
    }

    /// <summary>
    /// The callback is stored only when an animation exists and fires once, when OnFixedUpdate sees
    /// RootProgress reach about 1.
    /// </summary>
    public virtual void ResetAnimation(Action onFinishEvent = null)
    {
        if (mAnimation == null) return;
        mAnimation.RestartRoot();
        mOnFinishEvent = onFinishEvent;
    }

    /// <summary>
    /// Clearing the callback keeps a stopped animation from reporting a finish later.
    /// </summary>
    public virtual void Stop()
    {
        if(mAnimation != null)
        {
            mAnimation.StopRoot();
            mOnFinishEvent = null;
        }
    }

    public void GoToAndPlay(string label, bool play, bool recursive)
    {
        GoToAndPlay(Animations.SearchPath.Root, label, play, recursive);
    }
    /// <summary>
    /// Play receives 1 or 0 as an sbyte; nothing happens when there is no animation or the path
    /// finds no symbol.
    /// </summary>
    public void GoToAndPlay(Animations.SearchPath path, string label, bool play, bool recursive = true)
    {
        if(mAnimation != null)
        {
            Animations.ISymbol anim = mAnimation.FindChild(path);
            if (anim != null)
            {
                anim.CurLabel = label;
                anim.Play((sbyte)(play ? 1 : 0), recursive);
            }
        }
    }

    protected override void _Construct()
    {
        base._Construct();
        mFreezeGeometry = false;
    }

    /// <summary>
    /// Runs after construction so the animation object is built, added to the presenter and, in
    /// ToImage, given a texture before the first draw.
    /// </summary>
    protected override void _OnConstructed()
    {
        base._OnConstructed();
        SetupResources();
    }

    /// <summary>
    /// The texture and render job are released before the animation object is torn down.
    /// </summary>
    protected override void _OnDestroy()
    {
        ReleaseResources();
        mAnimation.Deconstruct();

        base._OnDestroy();
    }

    public override void OnFixedUpdate(float delta)
    {
        base.OnFixedUpdate(delta);

        // ToScreen24 and ToImage draw here at the fixed-update rate; realtime drawing is queued
        // from UpdateGeometry instead.
        if (mRenderMode != RenderMode.ToScreenRealtime)
        {
            DrawAnimation();
        }

        // While frozen, neither the sound check nor Update runs, so the animation holds its last
        // frame.
        if (mAnimation != null && !mFreezeGeometry)
        {
            Animations.ISymbol symbol = mAnimation.FindChild(Animations.SearchPath.Root);
            if (symbol != null && symbol.Speed != 0)
            {
                string label = symbol.CurLabel;
                // A label such as "snd_hit" plays "sounds/hit"; "snd_win" is skipped. The check
                // repeats on each fixed update while the root is playing.
                if (label != null && label.StartsWith ("snd_"))
                {
                    string audio = label.Substring ("snd_".Length);
                    if (audio != "win")
                    {
                        Audio.SoundManager.PlaySound(string.Concat("sounds/", audio));
                    }
                }
            }
            mAnimation.Update();

            // The progress threshold is just below 1 to allow for float rounding. The callback is
            // cleared before it runs, so it fires once.
            if (mOnFinishEvent != null && mAnimation.RootProgress >= 0.99999f)
            {
                Action onFinish = mOnFinishEvent;
                mOnFinishEvent = null;
                onFinish();
            }
        }
    }

    /// <summary>
    /// Fits the given rectangle into the widget. For a 200x100 widget and a 400x100 rect centred at
    /// (200,50), zoom = min(0.5, 1) = 0.5. The centre scales to (100,25), and the position moves
    /// that point to the middle of Rect.
    /// </summary>
    public Rect ViewRect
    {
        set
        {
            InitAnimationObject();
            float zoom = Math.Min(Width / value.Width, Height / value.Height);
            float centerX = value.Center.x * zoom;
            float centerY = value.Center.y * zoom;
            
            float cX = centerX;
            float cY = centerY;

            Zoom = zoom;
            AnimationPosition = new Vector(
                Rect.Width / 2f - cX,
                Rect.Height / 2f - cY);
        }
    }


    private class __Task : CustomThreadPool.ITask
    {
        public override string Name { get { return "Draw Animation"; } }
        public override void Action(object param)
        {
            (param as AnimationWidget).DrawAnimation();
        }
    }

    /// <summary>
    /// Does nothing once the widget is destroyed. A missing animation object, or a texture whose
    /// size no longer matches the widget, is rebuilt before drawing.
    /// </summary>
    public virtual void DrawAnimation()
    {
        if (GetAge() != Widget.Age.Destroyed)
        {
            if (!IsValidResources())
            {
                ReleaseResources();
                SetupResources();
            }

            Matrix2D shifts = GuiScreenInfo.Local2GlobalTransform() * Matrix2D.TranslateScale(
                GuiSystem.Translation.x, GuiSystem.Translation.y,
                GuiSystem.Scale, GuiSystem.Scale);

            // In ToImage the texture stands for the widget itself, so drawing uses identity; the
            // other modes use the full screen transform, including the GUI translation and scale.
            Matrix2D screenTransform =
                (mRenderMode == RenderMode.ToImage) ? Matrix2D.identity :
                shifts * ScreenTransform();

            if(mAnimation.ClipEnabled)
            {
                Rect visibleRect = ScreenVisibleRect();
                // The clip rect is moved into the same shifted screen space as the geometry.
                visibleRect = shifts.ApplyTo(visibleRect);
                mAnimation.SetClipRect(visibleRect);
            }

            // Check and stop updating process.
            // If we start drawing we have to update it's data.
            if (!mFreezeGeometry)
                mAnimation.PrepareGeometry(screenTransform);

            // The first draw into the texture marks the image valid and invalidates the view, so
            // CreateGeometry now adds the texture.
            if (mRenderMode == RenderMode.ToImage)
            {
                mCurrentRenderJob = mAnimation.Draw(mRenderTexture);

                if (!mIsImageValid)
                {
                    mIsImageValid = true;
                    InvalidateView();
                }
            }
        }
    }

    protected virtual Animations.AnimationObject CreateAnimationObject()
    {
        return new AnimationObjectImpl(Animation, mUseCliping);
    }
    protected virtual void ConstructAnimation()
    {
        mAnimation.Visible = Visible;
        mConstructed = true;

        mAnimation.AddToAnimationPresenter();
    }

    protected virtual bool IsImageReady
    {
        get { return mIsImageValid; }
    }

    /// <summary>
    /// A new object starts unconstructed, so the next SetupResources runs ConstructAnimation on it.
    /// </summary>
    protected void InitAnimationObject()
    {
        if(mAnimation == null)
        {
            mAnimation = CreateAnimationObject();
            mConstructed = false;
        }
    }

    /// <summary>
    /// In ToImage the texture size is the widget size rounded to whole pixels. A missing or
    /// differently sized texture is released, along with any pending job, and reallocated. It is
    /// then marked invalid until DrawAnimation fills it.
    /// </summary>
    private void SetupResources()
    {
        InitAnimationObject();

        if (!mConstructed)
            ConstructAnimation();

        if (mRenderMode == RenderMode.ToImage)
        {
            int imgWidth = Mathf.RoundToInt(Width);
            int imgHeight = Mathf.RoundToInt(Height);
            if (mRenderTexture == null || imgWidth != mRenderTexture.Width
                || imgHeight != mRenderTexture.Height)
            {
                ReleaseResources();
                mRenderTexture = RenderManager.Instance.GetRenderTextureRect(
                    RTClass.ForAnimationWidget, imgWidth, imgHeight,
                    GetType().ToString() + "." + mAnimation.Name);
                mIsImageValid = false;
            }
        }
    }

    private void ReleaseResources()
    {
        if(mCurrentRenderJob != null)
        {
            RenderManager.Instance.DiscardJob(mCurrentRenderJob);
            mCurrentRenderJob = null;
        }

        if(mRenderTexture != null)
        {
            mRenderTexture.Release();
            mRenderTexture = null;
        }
    }
    
	/// <summary>
	/// Returns false without an animation object. In ToImage the texture must also exist and match
	/// the widget's Width and Height.
	/// </summary>
	private bool IsValidResources()
	{
        if (mAnimation == null) return false;
		if (mRenderMode == RenderMode.ToImage)
		{
			return (mRenderTexture != null && mRenderTexture.Width == Width &&
			        mRenderTexture.Height == Height);
		}
		return true;
	}

    #region Optimization

    /// <summary>
    /// NoFreeze leaves LOD handling to the base class. FreezeUnfreeze freezes when Lod &gt; 0 and
    /// unfreezes when it falls back. OnlyFreeze freezes but never unfreezes through a LOD change.
    /// </summary>
    public enum FreezePolicy
    {
        NoFreeze,
        FreezeUnfreeze,
        OnlyFreeze
    }

    FreezePolicy mFreezePolicy = FreezePolicy.NoFreeze;
    /// <summary>
    /// The new policy is applied at once against the current Lod rather than waiting for the next
    /// OnLodChange.
    /// </summary>
    public FreezePolicy AllowFreeze
    {
        get
        {
            return mFreezePolicy;
        }

        set
        {
            if (mFreezePolicy != value)
            {
                mFreezePolicy = value;
                if (mFreezePolicy != FreezePolicy.NoFreeze)
                {
                    if (Lod > 0)
                        DoFreeze();
                }

                if (mFreezePolicy == FreezePolicy.NoFreeze)
                {
                    if (Lod <= 0)
                        DoUnfreeze();
                }
            }
        }
    }

    protected override void OnLodChange()
    {
        if (mFreezePolicy != FreezePolicy.NoFreeze)
        {
            if (Lod > 0)
                DoFreeze();
            else
            {
                if (mFreezePolicy == FreezePolicy.FreezeUnfreeze)
                    DoUnfreeze();
            }
        }
        else
        {
            base.OnLodChange();
        }
    }

    /// <summary>
    /// When true, OnFixedUpdate stops advancing the animation and DrawAnimation stops re-preparing
    /// geometry.
    /// </summary>
    bool mFreezeGeometry = false;

    virtual protected void OnFreeze()
    {
    }

    virtual protected void OnUnfreeze()
    {
    }

    /// <summary>
    /// The pending finish callback fires now, because a frozen animation will not advance to its
    /// end. The mode is saved and switched to ToImage. One last draw runs while the flag is still
    /// false, so geometry is prepared into the texture, and only then is the freeze flag set.
    /// </summary>
    void DoFreeze()
    {
        if (mFreezeGeometry)
            return;

        if (mOnFinishEvent != null)
        {
            mOnFinishEvent();
            mOnFinishEvent = null;
        }

        OnFreeze();

        mOriginalRenderMode = mRenderMode;
        SetRenderMode(RenderMode.ToImage);

        // we need anyway stop updating process - freeze state
        DrawAnimation();

        mFreezeGeometry = true;
    }

    /// <summary>
    /// Restoring the saved mode through SetRenderMode also releases the freeze texture when the
    /// saved mode is not ToImage.
    /// </summary>
    void DoUnfreeze()
    {
        if (!mFreezeGeometry)
            return;

        mFreezeGeometry = false;

        SetRenderMode(mOriginalRenderMode);

        OnUnfreeze();
    }

    #endregion Optimization

    #region CustomPlacement

    public enum CustomSymbolPlacement
    {
        FILL_RECT = 0, // distort custom image to fit symbol geometry
        FILL_RECT_WITH_ASPECT, // custom image symbol aspect ratio is preserved but the image may seem to be cropped
    }

    /// <summary>
    /// Replaces a frame's texture while keeping the frame's original geometry size, taken as pixel
    /// size divided by scale. When the source is already custom data, it reuses that original
    /// transform and size, so repeated replacements do not compound.
    /// </summary>
    private class CustomSymbolData : Animations.Symbol.BaseData
    {
        private Matrix2D mOriginalTransform;
        private float mOriginalGeomWidth;
        private float mOriginalGeomHeight;

        public CustomSymbolData(BaseData src, ITextureRect newImage, CustomSymbolPlacement placement, Vector relativeGeometryShift, float geometryScale)
            : base(src)
        {
            CustomSymbolData prevData = src as CustomSymbolData;
            if (prevData != null)
            {
                mOriginalTransform = prevData.mOriginalTransform;
                mOriginalGeomWidth = prevData.mOriginalGeomWidth;
                mOriginalGeomHeight = prevData.mOriginalGeomHeight;
            }
            else
            {
                mOriginalTransform = src.transform;
                Rect originalRect = src.texture.PixelRect;
                mOriginalGeomWidth = originalRect.Width / src.scaleX;
                mOriginalGeomHeight = originalRect.Height / src.scaleY; 
            }

            // remove previous texture ref
            texture.Release();
            texture = newImage.AddRef();

            // map to new rect
            Rect image = texture.PixelRect;
            Vector shift = new Vector(0,0); // new image top left offset
            switch (placement)
            {
                case CustomSymbolPlacement.FILL_RECT:
                {
                    scaleX = image.Width / mOriginalGeomWidth;
                    scaleY = image.Height / mOriginalGeomHeight;
                    break;
                }
                case CustomSymbolPlacement.FILL_RECT_WITH_ASPECT:
                {
                    scaleX = image.Width / mOriginalGeomWidth;
                    scaleY = image.Height / mOriginalGeomHeight;
                    if (scaleX > scaleY)
                    {
                        scaleY = scaleX;
                        shift.y += (mOriginalGeomHeight - image.Height / scaleY) * 0.5f;
                    }
                    else
                    {
                        scaleX = scaleY;
                        shift.x += (mOriginalGeomWidth - image.Width / scaleX) * 0.5f;
                    }
                    break;
                }
            }
            // The relative shift is a fraction of the original geometry size; for example, (0.5,
            // 0) on 200x100 moves the image 100 to the right.
            shift += relativeGeometryShift * new Vector(mOriginalGeomWidth, mOriginalGeomHeight);

            // Starts again from the original transform, so the scale and translation do not pile
            // onto an earlier replacement.
            transform = mOriginalTransform;
            transform.AddScaleLeft(geometryScale, geometryScale);
            transform.AddTranslateLeft(shift.x, shift.y);
        }
    }

    /// <summary>
    /// Rewrites every frame's data through ModifyFramesData and returns its result; a null symbol
    /// gives false.
    /// </summary>
    protected bool ReplaceImage(Animations.ISymbol symbol, ITextureRect image,
        CustomSymbolPlacement placement, Vector relativeGeometryShift, float geometryScale)
    {
        if (symbol != null)
        {
            return symbol.ModifyFramesData(
                (Animations.Symbol.BaseData data) =>
                    { return new CustomSymbolData(data, image, placement, relativeGeometryShift, geometryScale); }
            );
        }
        return false;
    }
    protected bool ReplaceImage(Animations.SearchPath path, ITextureRect image,
        CustomSymbolPlacement placement, Vector relativeGeometryShift, float geometryScale)
    {
        ISymbol symbol = mAnimation.FindChild(path);
        return ReplaceImage(symbol, image, placement, relativeGeometryShift, geometryScale);
    }

    #endregion //Custom Placement

#region Fields
    /// <summary>
    /// Null until InitAnimationObject runs.
    /// </summary>
    protected Animations.AnimationObject mAnimation;
    protected bool mUseCliping;
    string mAnimationName = string.Empty;
    bool mConstructed = false;

    RenderTextureRect mRenderTexture;
    /// <summary>
    /// Handle of the latest texture draw; discarded when resources are released.
    /// </summary>
    Animations.RenderManager.IJobHandler mCurrentRenderJob;
    protected RenderMode mRenderMode = RenderMode.ToScreenRealtime;
    protected bool mIsImageValid = false;
    protected System.Action mOnFinishEvent;
    /// <summary>
    /// The mode that was active before DoFreeze, restored by DoUnfreeze.
    /// </summary>
    RenderMode mOriginalRenderMode;
    #endregion //fields
}
}
