/*
 * Wraps an existing Texture2D as a texture provider that is always loaded. SetTexture optionally
 * copies size and format from the texture and always clears the cached native pointer. Two
 * providers merge only when both wrap the same non-null texture.
 */
using UnityEngine;

public class TrivialTextureProvider : ITextureProvider
{
    protected   Texture2D           mTexture            = null;
    protected   int                 mWidth              = 0;
    protected   int                 mHeight             = 0;
    protected   string              mName               = null;
    /// <summary>
    /// -1 marks an unknown format, for example after a null texture is set.
    /// </summary>
    protected   TextureFormat       mInternalFormat     = (TextureFormat)(-1);
    protected   System.IntPtr       mNativeTexturePtr   = System.IntPtr.Zero;

    public TrivialTextureProvider(Texture2D texture, string name)
    {
        // Passing true records the texture's size and format, or zeros when the texture is null.
        SetTexture(texture, true);
        mName = name;
    }
    protected TrivialTextureProvider(string name)
    {
        mName = name;
    }

    protected void SetTexture(Texture2D texture, bool refreshParams)
    {
        mTexture = texture;
        // The pointer belongs to the previous texture, so it is always reset even when parameters
        // are kept.
        mNativeTexturePtr = System.IntPtr.Zero;
        if (refreshParams)
        {
            if (mTexture != null)
            {
                mWidth = mTexture.width;
                mHeight = mTexture.height;
                mInternalFormat = mTexture.format;
                mNativeTexturePtr = System.IntPtr.Zero;
            }
            else
            {
                mWidth = 0;
                mHeight = 0;
                mInternalFormat = (TextureFormat)(-1);
                mNativeTexturePtr = System.IntPtr.Zero;
            }
        }
    }

    public override void                Unload()                {  }
    public override bool                IsValid                 { get { return mTexture != null; } }
    public override bool                IsLoaded                { get { return true;} }
    public override bool                IsRenderTarget          { get { return false; } }
    public override Texture             Texture                 { get { return mTexture; } }
    public override int                 Width                   { get {  return mWidth; } }
    public override int                 Height                  { get {  return mHeight; } }
    public override string              Name                    { get {  return mName; } }
    public override int                 Format                  { get { return (int)mInternalFormat; } }
    public override System.IntPtr       GetNativeTexturePtr()
    { 
        // Queried from the engine on first use and cached until SetTexture is called again.
        if (mTexture != null && mNativeTexturePtr == System.IntPtr.Zero)
        {
            mNativeTexturePtr = mTexture.GetNativeTexturePtr();
        }
        return mNativeTexturePtr;
    }
    public override bool                CanMerge(ITextureProvider tex)
    {
        TrivialTextureProvider tp = tex as TrivialTextureProvider;
        // Compares the underlying textures, so two providers wrapping the same texture merge.
        return tp != null && tp.mTexture != null && tp.mTexture == mTexture;
    }

    public Texture2D       Texture2D { get { return mTexture; } }
}
