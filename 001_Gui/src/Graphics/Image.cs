namespace Graphics
{
    /// <summary>
    /// An image of the resources: a rect of a texture (the whole texture, or its element of an
    /// atlas) cut into Cols by Rows equal frames, numbered row by row from the top left.
    /// </summary>
    public class Image : TextureRect
    {
        private readonly ITextureProvider mAlpha;
        private readonly AlphaCompressionFormat mAlphaFormat;
        private uint mCols = 1;
        private uint mRows = 1;

        public Image(ITextureProvider texture)
            : this(texture, null, AlphaCompressionFormat.RGBA)
        {
        }

        public Image(ITextureProvider texture, ITextureProvider alpha, AlphaCompressionFormat alphaFormat)
            : base(-1, texture, new Geom2d.Rect(0, 0, texture != null ? texture.Width : 0, texture != null ? texture.Height : 0))
        {
            mAlpha = alpha;
            mAlphaFormat = alphaFormat;
        }

        public string Id { get; set; }

        /// <summary>
        /// The image's rect in pixels of its texture.
        /// </summary>
        public Geom2d.Rect Rect
        {
            get { return mRect; }
            set { mRect = value; }
        }

        public uint Cols
        {
            get { return mCols; }
            // A grid needs at least one column and one row.
            set { mCols = value > 0 ? value : 1; }
        }

        public uint Rows
        {
            get { return mRows; }
            set { mRows = value > 0 ? value : 1; }
        }

        public float FrameWidth
        {
            get { return mRect.Width / mCols; }
        }

        public float FrameHeight
        {
            get { return mRect.Height / mRows; }
        }

        public Geom2d.Size FrameSize
        {
            get { return new Geom2d.Size(FrameWidth, FrameHeight); }
        }

        public uint FramesCount()
        {
            return mCols * mRows;
        }

        public bool HasFrame(uint frame)
        {
            return frame < mCols * mRows;
        }

        /// <summary>
        /// The frame's rect in pixels of the texture; frame 5 of a 4-column grid is the second
        /// frame of the second row.
        /// </summary>
        public Geom2d.Rect GetFrameRect(uint frame)
        {
            float width = FrameWidth;
            float height = FrameHeight;
            uint col = frame % mCols;
            uint row = frame / mCols;
            return new Geom2d.Rect(mRect.X + col * width, mRect.Y + row * height, width, height);
        }

        public override ITextureProvider TextureAChannel
        {
            get { return mAlpha; }
        }

        public override AlphaCompressionFormat AlphaFormat
        {
            get { return mAlphaFormat; }
        }

        public override bool CanMerge(ITextureRect texRect)
        {
            if (texRect != null) {
                return texRect.TextureAChannel == mAlpha && CanMerge(mTexture, texRect.Texture);
            }
            return false;
        }

        public override string ToString()
        {
            return "[Image " + Id + "]";
        }
    }
}
