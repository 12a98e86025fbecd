/// <summary>
/// Exposes a sub-rectangle of another ITextureRect, given as fractions of it, and holds a reference
/// on that inner rect. The constructor scales both the inner TexRect and PixelRect by the
/// fractions. Most properties forward to the inner rect. Release lets go of the inner rect when the
/// wrapper's own last reference is released. For example, an inner pixel rect spanning x 100 to 300
/// with fractions 0.25 to 0.75 gives x 150 to 250.
/// </summary>
public class TextureRectWrapper : ITextureRect
{
    // ------------------------------------------------------------------------

    public TextureRectWrapper(ITextureRect tex, Geom2d.Rect textureRect) : base(tex.ImageId)
    {
        // The reference taken by AddRef keeps the inner rect alive until this wrapper's final
        // Release.
        mTexture = tex.AddRef();
        mTexRect = tex.TexRect;
        mPixelRect = tex.PixelRect;

        Geom2d.Vector texSize = new Geom2d.Vector(mTexRect.Width, mTexRect.Height);
        // pt11 is computed first because it needs the original pt00, which the next line changes.
        mTexRect.pt11 = mTexRect.pt00 + textureRect.pt11 * texSize;
        mTexRect.pt00 += textureRect.pt00 * texSize;

        texSize = new Geom2d.Vector(mPixelRect.Width, mPixelRect.Height);
        mPixelRect.pt11 = mPixelRect.pt00 + textureRect.pt11 * texSize;
        mPixelRect.pt00 += textureRect.pt00 * texSize;
    }

    // ------------------------------------------------------------------------

    public override T QueryInterface<T>()
    {
        return (mTexture != null)? mTexture.QueryInterface<T>(): default(T);
    }

    protected ITextureRect CoreTexture
    {
        get { return mTexture; }
    }

    // ------------------------------------------------------------------------
    // refing

    public override int Release()
    {
        // A count of 1 before base.Release means this is the last reference, so the inner
        // reference is released and cleared.
        if (_RefCount == 1) {
            mTexture.Release();
            mTexture = null;
        }
        return base.Release();
    }

    // ------------------------------------------------------------------------
    // union

    public override bool CanMerge(ITextureRect texRect)
    {
        if (texRect != null) {
            return mTexture.CanMerge(texRect);
        }
        return false;
    }

    // ------------------------------------------------------------------------
    // props

    public override int Height {
        get { return (int)(mPixelRect.Height + 0.999f); }
    }

    public override int Width {
        get { return (int)(mPixelRect.Width + 0.999f); }
    }

    public override ITextureProvider TextureAChannel {
        get { return mTexture.TextureAChannel; }
    }

    public override AlphaCompressionFormat AlphaFormat {
        get { return mTexture.AlphaFormat; }
    }

    /// <summary>
    /// Returns the inner rect's id rather than the one passed to the base constructor.
    /// </summary>
    public override int ImageId {
        get { return mTexture.ImageId; }
    }

    public override bool IsValid {
        get { return mTexture.IsValid; }
    }

    public override ITextureProvider Texture {
        get { return mTexture.Texture; }
    }

    public override Geom2d.Rect TexRect {
        get { return mTexRect; }
    }

    public override Geom2d.Rect PixelRect {
        get { return mPixelRect; }
    }

    public override string ToString() {
        return "TextureWrapper[" + base.ToString() + "]";
    }

    // ------------------------------------------------------------------------

    private ITextureRect mTexture;
    private Geom2d.Rect mTexRect, mPixelRect;
}
