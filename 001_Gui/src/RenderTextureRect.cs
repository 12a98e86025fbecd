/*
 * A pooled region of a shared render texture, used as an image rect. Construct fills a recycled
 * object and adds a reference to the texture. When the last reference is released, the object
 * gives up its region and texture and returns itself to the ObjectsPool. TexRect converts the
 * pixel rect into 0..1 texture coordinates, and EnginePixelRect flips it into the engine's
 * bottom-up Y axis.
 */
using Geom2d;
using UnityEngine;
using Rect = Geom2d.Rect;

public class RenderTextureRect : ITextureRect, ObjectsPool<RenderTextureRect>.ICollectable
{
    private     RenderTextureProvider                   mTexture;
    private     Vector                                  mRectPosition;
    private     RectanglesList.RegionInfo               mRegionInfo;
    private     RTClass                                 mRTClass;
    private     Size                                    mRectSize;
    private     int                                     mPadding;
    private     bool                                    mCollected;
    public RenderTextureRect() : base (-1)
    {
    }

    public void Construct(
        int imageId,
        Rect rect, 
        RenderTextureProvider texture, 
        RTClass rtClass,
        RectanglesList.RegionInfo regionInfo,
        int padding)
    {
        mImageId = imageId;
        // Takes its own reference to the texture; Release gives it back.
        mTexture = texture.AddRef() as RenderTextureProvider;
        mRectPosition = rect.Position;
        mRegionInfo = regionInfo;
        mRTClass = rtClass;
        mRectSize = rect.Size;
        mPadding = padding;
    }

    public void RestoreAfterCollection()
    {
        // The reference count is revived when the pool hands this object out again.
        _ReviveRefCount();
        mCollected = false;
    }

    public void PrepareForCollection()
    {
        mTexture = null;
        mRegionInfo = null;
        mCollected = true;
    }

    public bool IsCollected => mCollected;

    public override int Release()
    {
        int curRef = base.Release();
        if (curRef == 0)
        {
            // Regions of class Animated or TexturedMesh are not returned to the RenderManager;
            // other classes are, but only if they still hold a texture.
            if (mRTClass != RTClass.Animated && 
                mRTClass != RTClass.TexturedMesh && mTexture != null)
            {
                Animations.RenderManager.Instance.FreeRT(this);
            }
            if (mTexture != null)
            {
                mTexture.Release();
                mTexture = null;
            }
            mRegionInfo = null;
            // The object returns to the pool only after its references are cleared, so a reused
            // instance must go through Construct again.
            ObjectsPool<RenderTextureRect>.Instance.Free(this);
        }
        return curRef;
    }
    public RectanglesList.RegionInfo RegionInfo => mRegionInfo;
    public int Padding => mPadding;

    /// <summary>
    /// Always returns null, so callers cannot query any interface from this rect.
    /// </summary>
    public override T QueryInterface<T>() { return null; }
    public override AlphaCompressionFormat AlphaFormat => AlphaCompressionFormat.NoAlpha;
    public RTClass RTClassType => mRTClass;
    public override string      ToString()  { return "[RTexture#" + ImageId + "]"; }
    public override string StrDesc => 
        base.StrDesc + "\n-RenderTextureRect\n" +
        "  mTexture: " + "Tex:" + mRectSize.Width+"x"+mRectSize.Height + "\n" + 
        "  mRect: " + new Geom2d.Rect(mRectPosition, mRectSize) + "\n" +
        "-RenderTextureRect:\n" +
        "  mRTClass: " + mRTClass + "\n" +
        "  mPadding: " + mPadding;


    public override bool IsValid => mTexture != null;
    public RenderTextureProvider RTexture => mTexture;
    public override ITextureProvider Texture => mTexture;
    public override ITextureProvider TextureAChannel => null;
    public override Rect TexRect
    {
        get
        {
            // Divides by the texture size. Example: in a 256x128 texture, a 32x32 rect at (64,32)
            // becomes (0.25,0.25)-(0.375,0.5).
            Vector texelSize = new Vector(1.0f / mTexture.Width, 1.0f / mTexture.Height);
            Rect rc = PixelRect;
            rc.pt00 *= texelSize;
            rc.pt11 *= texelSize;
            return rc;
        }
    }
    public override Rect PixelRect => new Rect(mRectPosition, mRectSize);
    public override int Width => (int)(mRectSize.Width + 0.999f);
    public override int Height => (int)(mRectSize.Height + 0.999f);
    public UnityEngine.Rect EnginePixelRect
    {
        get
        {
            UnityEngine.Rect rc = new UnityEngine.Rect();
            Rect rcF = PixelRect;
            rc.xMin = rcF.pt00.x;
            rc.xMax = rcF.pt11.x;
            // Y is mirrored against the texture height. With height 128, pixel rows 32..64 become
            // yMin 64 and yMax 96.
            rc.yMin = mTexture.Height - rcF.pt11.y;
            rc.yMax = mTexture.Height - rcF.pt00.y;
            return rc;
        }
    }
    public override bool CanMerge(ITextureRect texRect)
    {
        // Refuses rects with a separate alpha-channel texture, then leaves the texture comparison
        // to the base check.
        return texRect != null && texRect.TextureAChannel == null && base.CanMerge(mTexture, texRect.Texture);
    }
}
