using System.Collections.Generic;
using System.Threading;
using Graphics;

/// <summary>
/// A drawable region of a texture (or of something rendered in its place), shared by reference
/// count: it starts at one, AddRef adds one, Release takes one off and returns what is left.
/// </summary>
public abstract class ITextureRect
{
    protected int mImageId;
    private int mRefCount = 1;
    /// <summary>
    /// Rects that live for the whole registry turn this off; AddRef and Release then leave the
    /// count at one.
    /// </summary>
    protected bool _UseRefCounter = true;

    protected ITextureRect(int imageId)
    {
        mImageId = imageId;
    }

    protected int _RefCount
    {
        get { return mRefCount; }
    }

    /// <summary>
    /// A pooled rect handed out again starts over with one reference.
    /// </summary>
    protected void _ReviveRefCount()
    {
        mRefCount = 1;
    }

    public ITextureRect AddRef()
    {
        if (_UseRefCounter) {
            Interlocked.Increment(ref mRefCount);
        }
        return this;
    }

    public virtual int Release()
    {
        if (!_UseRefCounter) {
            return mRefCount;
        }
        return Interlocked.Decrement(ref mRefCount);
    }

    public abstract T QueryInterface<T>() where T : class;

    public virtual int ImageId {
        get { return mImageId; }
    }

    public abstract bool IsValid { get; }
    public abstract int Width { get; }
    public abstract int Height { get; }
    public abstract ITextureProvider Texture { get; }
    public abstract ITextureProvider TextureAChannel { get; }
    public abstract AlphaCompressionFormat AlphaFormat { get; }
    /// <summary>
    /// The region in 0..1 texture coordinates.
    /// </summary>
    public abstract Geom2d.Rect TexRect { get; }
    /// <summary>
    /// The region in pixels of the texture.
    /// </summary>
    public abstract Geom2d.Rect PixelRect { get; }

    public abstract bool CanMerge(ITextureRect texRect);

    /// <summary>
    /// Two rects batch together only when they draw from the same texture or from textures the
    /// provider says can merge.
    /// </summary>
    protected bool CanMerge(ITextureProvider tex1, ITextureProvider tex2)
    {
        if (tex1 == null || tex2 == null) {
            return false;
        }
        return tex1 == tex2 || tex1.CanMerge(tex2);
    }

    /// <summary>
    /// A material of its own, used instead of the batch material; none by default.
    /// </summary>
    public virtual MaterialHolder CustomMaterial {
        get { return null; }
    }

    /// <summary>
    /// Points, in pixels, whose bounds make the rect's bounding box; the four corners by default.
    /// </summary>
    public virtual List<Geom2d.Vector> PointsForBBox {
        get {
            return new List<Geom2d.Vector> {
                new Geom2d.Vector(0, 0),
                new Geom2d.Vector(Width, Height),
                new Geom2d.Vector(Width, 0),
                new Geom2d.Vector(0, Height)
            };
        }
    }

    public virtual string StrDesc {
        get { return "-ITextureRect\n  ImageId: " + ImageId + "\n  RefCount: " + mRefCount + "\n  Size: " + Width + "x" + Height; }
    }

    public override string ToString()
    {
        return "[TextureRect#" + ImageId + "]";
    }
}
