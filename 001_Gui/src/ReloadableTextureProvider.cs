/*
 * Holds two kinds of texture provider. ReloadableTextureProvider loads its texture on demand and
 * unloads it when it has gone unused for a while. Subclasses supply the real load and unload
 * through DoReload and DoUnload. Each provider id owns a ring of 48 queues, and the static Tick
 * advances one slot per call, checking every provider queued in that slot. Reading Texture or
 * Format reloads, and Refresh postpones unloading. RenderTextureProvider creates its RenderTexture
 * only on first access and returns itself to the render-target pool when its last reference is
 * released while active.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ReloadableTextureProvider : TrivialTextureProvider
{
    private                      int mReloadTickId;
    /// <summary>
    /// Indexed first by provider id, then by ring slot (tick % QUEUE_LENGTH); each slot holds the
    /// providers to check on that tick.
    /// </summary>
    private static               List<List<List<ReloadableTextureProvider>>> mQueuesToUnload = new List<List<List<ReloadableTextureProvider>>>();
    private static               int mCurentTick = 0;
    private const                int UNLOAD_CHECK_TIME = 24;
    private const                int QUEUE_LENGTH = 2 * UNLOAD_CHECK_TIME;
    protected                    string mResourceName        = null;
    /// <summary>
    /// Returns false to put the provider into FailedToLoad permanently.
    /// </summary>
    protected abstract           bool DoReload();
    protected abstract           void DoUnload();
    protected enum ProviderState
    {
        BeforeLoad = 1,
        UnloadedButValid = 2,
        Loaded = 3,
        FailedToLoad = 4
    }
    private ProviderState       mState = ProviderState.BeforeLoad;
    protected ReloadableTextureProvider(string resourceName) :
        base (resourceName)
    {
        mResourceName = resourceName;
        mState = ProviderState.BeforeLoad;
        // Loads once so that SetTexture records width, height and format, then unloads again if
        // nothing has locked the texture.
        Reload();
        Unload();
    }    
    protected ReloadableTextureProvider(string resourceName, int width, int height) :
        base (resourceName)
    {
        mResourceName = resourceName;
        // Size is given up front, so the provider starts unloaded but valid and loads nothing
        // until first use.
        mState = ProviderState.UnloadedButValid;
        mWidth = width;
        mHeight = height;
    }
    
    /// <summary>
    /// Each call appends a new ring of 48 empty queues and returns its index; ids are never reused.
    /// </summary>
    protected static int AcquireProviderId()
    {
        List<List<ReloadableTextureProvider>> qList = new List<List<ReloadableTextureProvider>>(QUEUE_LENGTH);
        for (int i = 0; i < QUEUE_LENGTH; ++i)
        {
            qList.Add(new List<ReloadableTextureProvider>());
        }
        mQueuesToUnload.Add(qList);
        return mQueuesToUnload.Count-1;
    }
    public static void Tick()
    {
        ++mCurentTick;

        // Each slot is visited once every 48 ticks.
        int curInd = mCurentTick % QUEUE_LENGTH;

        foreach(List<List<ReloadableTextureProvider>> list in mQueuesToUnload)
        {
            int cnt = list[curInd].Count;
            for (int i = 0; i < cnt; ++i)
            {
                ReloadableTextureProvider rtp = list[curInd][i];
                bool markToRemove = false;
                if (!rtp.IsValid)
                {
                    markToRemove = true;
                }
                else if (rtp.mLockCount == 0 && rtp.mReloadTickId + QUEUE_LENGTH < mCurentTick)
                {
                    markToRemove = true;
                    rtp.Unload();                    
                }
                if (markToRemove)
                {
                    // Swap-remove: the last entry moves into position i, and i is decremented so
                    // that entry is checked in this same pass; order within a slot is not kept.
                    if (i < cnt - 1)
                    {
                        list[curInd][i] = list[curInd][cnt - 1];
                    }
                    list[curInd].RemoveAt(cnt - 1);
                    --cnt; --i;
                }
            }
        }
    }
    protected void SetTexture(Texture2D texture)
    {
        // Size and format are captured only on the first load; later reloads leave them unchanged.
        SetTexture(texture, mState == ProviderState.BeforeLoad);
    }
    
    protected void QueueToUnload(int providerId, bool longDelay = false)
    {
        if (longDelay)
        {
            // Slot (tick + 47) % 48 is processed 47 ticks from now. Example: reloaded and queued
            // at tick 100, the entries are checked at 123 and 147, but 100 + 48 < tick first holds
            // at 171, so unloading happens on the second pass of slot 123 if the provider was not
            // refreshed or locked.
            mQueuesToUnload[providerId][(mCurentTick + QUEUE_LENGTH - 1) % QUEUE_LENGTH].Add(this);
        }
        else
        {
            mQueuesToUnload[providerId][(mCurentTick + UNLOAD_CHECK_TIME - 1) % QUEUE_LENGTH].Add(this);
            mQueuesToUnload[providerId][(mCurentTick + QUEUE_LENGTH - 1) % QUEUE_LENGTH].Add(this);
        }
    }
	#region ITextureProvider implementation
    public override bool                IsValid                 { get { return mState != ProviderState.FailedToLoad; } }
    /// <summary>
    /// A failed provider counts as loaded so that callers stop waiting for it.
    /// </summary>
    public override bool                IsLoaded                { get { return mState == ProviderState.Loaded || mState == ProviderState.FailedToLoad;} }
    public override void                Refresh()               
    { 
        if (mState == ProviderState.Loaded)
        {
            mReloadTickId = mCurentTick;
        }
    }
    public override void                Unload()                
    { 
        if (mLockCount <= 0 && mState == ProviderState.Loaded)
        {
            DoUnload();
            mState = ProviderState.UnloadedButValid;
        }
    }    
    protected void Reload()
    {
        // FailedToLoad is never retried, and an already loaded provider is not reloaded.
        if (mState == ProviderState.BeforeLoad || mState == ProviderState.UnloadedButValid)
        {
            mState = DoReload() ? ProviderState.Loaded : ProviderState.FailedToLoad; 
        }
        if (mState == ProviderState.Loaded)
        {
            mReloadTickId = mCurentTick;
        }
    }
    public override Texture             Texture                 { 
        get 
        { 
            Reload();
            return mTexture; 
        } 
    }
    public override int                 Width                   { 
        get
        {
            return mWidth;
        }
    }
    public override int                 Height                  { 
        get
        {
            return mHeight;
        }
    }
    public override int                 Format                  { 
        get
        {
            // A format of -1 means unknown, so the texture is loaded once to read it.
            if (mInternalFormat == (TextureFormat)(-1))
            {
                Reload();
                if (mTexture != null)
                {
                    mInternalFormat = mTexture.format;
                }
            }
            return (int)mInternalFormat;
        }
    }
    public override System.IntPtr       GetNativeTexturePtr()   { return base.GetNativeTexturePtr(); }

    public override bool                CanMerge(ITextureProvider tex)
    {
        // Only merges with itself, and only while valid.
        return ReferenceEquals(this, tex) && IsValid;
    }

	#endregion
}

public class RenderTextureProvider : ITextureProvider, IRenderTextureProviderConrol
{
    #region IRenderTextureProviderConrol
    RenderTextureProvider IRenderTextureProviderConrol.QueryProvider()
    {
        return this;
    }
    void IRenderTextureProviderConrol.SetName(string name)
    {
        // A null name is stored as an empty string.
        mDbgName = name ?? string.Empty;
    }
    void IRenderTextureProviderConrol.Destroy()
    {
        // Zeroing the size makes IsValid false and stops InitRT from creating the texture again.
        mRefCount = 0;

        if (mTexture != null)
        {
            UnityEngine.Object.Destroy(mTexture);
            mTexture = null;
        }

        mWidth = 0;
        mHeight = 0;
        mFormat = (RenderTextureFormat)(-1);
        mNativeTexturePtr = System.IntPtr.Zero;
    }
    void IRenderTextureProviderConrol.Activate()
    {
        mIsActive = true;
    }
    void IRenderTextureProviderConrol.Deactivate()
    {
        mIsActive = false;
    }
    #endregion

    private static int mTextureIdCounter = 0;

    protected   UnityEngine.RenderTexture   mTexture;
    protected   int                         mWidth;
    protected   int                         mHeight;
    protected   RenderTextureFormat         mFormat;
    protected   System.IntPtr               mNativeTexturePtr;
    protected   string                      mDbgName = null;
    protected   string                      mInternalName = null;
    private int mRefCount = 1;
    private     bool                        mIsActive = false;

    public RenderTextureProvider(int width, int height)
    {
        mWidth = width;
        mHeight = height;
        mFormat = RenderTextureFormat.ARGB32;
        mNativeTexturePtr = System.IntPtr.Zero;
        mDbgName = string.Empty;
        mIsActive = false;
        // The static counter gives every instance a distinct texture name.
        mInternalName = "render_texture_" + (mTextureIdCounter++);
    }

    private void InitRT()
    {
        // Created on first access only; a zero or negative size leaves mTexture null.
        if (mTexture == null && mWidth > 0 && mHeight > 0)
        {
            mTexture = new RenderTexture(mWidth, mHeight, 0, RenderTextureFormat.ARGB32);
            mTexture.name = mInternalName;
            mTexture.isPowerOfTwo = true;
            mTexture.hideFlags = HideFlags.DontSaveInEditor;
            // The cached native pointer belongs to the previous texture, so it is reset.
            mNativeTexturePtr = System.IntPtr.Zero;
        }        
    }

    public RenderTexture TMPTexture 
    { 
        get 
        {
            InitRT();
            return mTexture;
        }
    }

    #region implementation of ITextureProvider
    public override ITextureProvider    AddRef()
    { 
        ++mRefCount;
        return this;
    }
    public override int                 Release()
    {
        // Inactive providers ignore Release and keep their count. When active, releasing the last
        // reference hands the provider back to the pool without decrementing and returns 0.
        if (mIsActive)
        {
            if (mRefCount == 1)
            {
                UnityRenderTargetPool.Instance.FreeRT(this);
                return 0;
            }
            else
            {
                --mRefCount;
            }
        }
        return mRefCount;
    }

    public override bool                IsValid                 { get { return mWidth > 0 && mHeight > 0; } }
    public override Texture             Texture                 { get { InitRT(); return mTexture; } }
    public override bool                IsLoaded                { get { return mTexture != null;} }
    public override void                Unload()                {  }
    public override string              Name                    { get {  return mDbgName; } }
    public override int                 Width                   { get {  return mWidth; } }
    public override int                 Height                  { get {  return mHeight; } }
    public override bool                IsRenderTarget          { get { return true; } }
    public override int                 Format                  { get { return (int)mFormat; } }
    public override System.IntPtr       GetNativeTexturePtr()
    { 
        InitRT();
        // Fetched once and cached until the texture is recreated.
        if (mTexture != null && mNativeTexturePtr == System.IntPtr.Zero)
        {
            mNativeTexturePtr = mTexture.GetNativeTexturePtr();
        }
        return mNativeTexturePtr;
    }
    public override bool                CanMerge(ITextureProvider tex)
    {
        return false;
    }
    #endregion
}
