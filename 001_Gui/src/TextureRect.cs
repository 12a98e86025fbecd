/*
 * An ITextureRect covering a pixel rectangle of an ITextureProvider, with VoidTextureProvider used
 * when no provider is given. Texture coordinates come from dividing the pixel corners by the
 * texture size. EnginePixelRect flips the y range against the texture height. Release unloads the
 * texture once the reference count falls to TextureUnloadTreshold.
 */
using UnityEngine;

public class TextureRect : ITextureRect
{
    // ------------------------------------------------------------------------
    // constructors

    public TextureRect(int imageId) : base(imageId)
    {
        mTexture = new VoidTextureProvider();
    }

    public TextureRect(int imageId, ITextureProvider textureProvider) : base(imageId)
    {
        mTexture = (textureProvider != null)? textureProvider: new VoidTextureProvider();

        // Unload is called afterwards only when the provider reported itself not loaded before its
        // size was read.
        bool unloadAtEnd = !mTexture.IsLoaded;
        // This reads mTexture, not the argument, so a null provider uses the fallback above.
        mRect = new Geom2d.Rect(0, 0, mTexture.Width, mTexture.Height);

        if (unloadAtEnd) {
            mTexture.Unload();
        }
    }

    public TextureRect(int imageId, ITextureProvider textureProvider, Geom2d.Rect rect) : base(imageId)
    {
        mTexture = (textureProvider != null)? textureProvider: new VoidTextureProvider();
        mRect = rect;
    }

    // ------------------------------------------------------------------------
    // queries

    public override T QueryInterface<T>()
    {
        return mTexture as T;
    }

    // ------------------------------------------------------------------------
    // refing

    public override int Release()
    {
        int retVal = base.Release();
        // With the default threshold of 0, the texture unloads when the count reaches 0; with 1,
        // it unloads when one reference remains.
        if (retVal <= TextureUnloadTreshold) {
            mTexture.Unload();
        }
        return retVal;
    }

    public void SetTextureRect(Geom2d.Rect rect, ITextureProvider textureProvider)
    {
        // A null provider keeps the current texture; the rect is always replaced.
        if (textureProvider != null) {
            mTexture = textureProvider;
        }
        mRect = rect;
    }

    // ------------------------------------------------------------------------
    // properties

    public override ITextureProvider TextureAChannel {
        get { return null; }
    }

    public override AlphaCompressionFormat AlphaFormat {
        get { return AlphaCompressionFormat.RGBA; }
    }

    public override string ToString() {
        return "[Texture#" + ImageId + "]";
    }

    public override bool IsValid {
        get { return mTexture.IsValid; }
    }

    public override ITextureProvider Texture {
        get { return mTexture; }
    }

    public Vector2 TexCoord00
    {
        // A corner at (32,64) on a 256x128 texture gives (0.125, 0.5).
        get { return new Vector2(mRect.pt00.x / mTexture.Width, mRect.pt00.y / mTexture.Height); }
    }

    public Vector2 TexCoord11
    {
        get { return new Vector2(mRect.pt11.x / mTexture.Width, mRect.pt11.y / mTexture.Height); }
    }
    
    public override Geom2d.Rect TexRect
    {
        get {
            // Same normalisation applied to both corners by multiplying with the inverse size.
            Geom2d.Vector texSizeInv = new Geom2d.Vector(1.0f / mTexture.Width, 1.0f / mTexture.Height);
            Geom2d.Rect tcr = mRect;
            tcr.pt00 *= texSizeInv;
            tcr.pt11 *= texSizeInv;
            return tcr;
        }
    }

    public override Geom2d.Rect PixelRect
    {
        get { return mRect; }
    }

    public override int Width
    {
        // Fractional sizes round up: 10.2 gives 11 and 10.0 gives 10.
        get { return (int)(mRect.Width + 0.999f); }
    }

    public override int Height
    {
        get { return (int)(mRect.Height + 0.999f); }
    }

    public virtual RTClass RTClassType
    {
        get { return RTClass.StaticTexture; }
    }

    public Rect EnginePixelRect
    {
        get {
            Rect cr = new Rect();
            // An invalid texture gives an all-zero rect. The y range is flipped against the
            // texture height: on a 256-high texture, y 10 to 50 becomes 206 to 246.
            if(mTexture.IsValid) {
                cr.xMin = mRect.pt00.x;
                cr.xMax = mRect.pt11.x;

                cr.yMin = mTexture.Height - mRect.pt11.y;
                cr.yMax = mTexture.Height - mRect.pt00.y;
            }
            return cr;
        }
    }

    public bool IsFullRect
    {
        // Exact float comparison; true only when the rect starts at 0,0 and matches the texture
        // size.
        get { return Texture.Width == mRect.Width && Texture.Height == mRect.Height && mRect.X == 0 && mRect.Y == 0; }
    }

    // ------------------------------------------------------------------------
    // union

    public override bool CanMerge(ITextureRect texRect)
    {
        if (texRect != null) {
            // A rect with a separate alpha texture is never merged; otherwise the base decides
            // from the two providers.
            return (texRect.TextureAChannel == null) && base.CanMerge(mTexture, texRect.Texture);
        }
        return false;
    }

    // ------------------------------------------------------------------------
    // holders

    protected ITextureProvider mTexture;
    protected Geom2d.Rect mRect;
    /// <summary>
    /// Public and 0 by default; Release compares the remaining count against it.
    /// </summary>
    public int TextureUnloadTreshold;
}
