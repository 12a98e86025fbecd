/*
 * Describes one text glyph as a region of a texture, recording its pack type, fill colour and
 * border colour from the source image rect. All glyphs report the same global image id, and they
 * never merge with other rects in a batch.
 */
using System;
using UnityEngine;

public class TextureTextGlyph : TextureRectWrapper
{
    /// <summary>
    /// How a glyph is packed in its texture: in the first channel pair (alpha), with a stroke.
    /// </summary>
    public static class PackMode
    {
        public const Graphics.ImageRectType Alpha = Graphics.ImageRectType.GlyphChannel1;
        public const Graphics.ImageRectType Stoker = Graphics.ImageRectType.GlyphWithBorder;
    }

    private         int                                 mId;
    private         Graphics.ImageRectType              mGlyphType;
    private         Color                               mColor;
    private         Color                               mBorderColor;

    public TextureTextGlyph(Graphics.ImageRect img) :
        base(img.texture, img.LocalTexRect)
    {
        // Every glyph gets the same global id, built from a fixed local id instead of from the
        // image.
        mId = ImagesDB.GetGlobalImageId(ImagesDB.TextureType.AtlasRegion, 7777);
        mGlyphType = img.Type;
        mColor = img.Color;
        // The image's second colour is used as the border colour.
        mBorderColor = img.Color2;
    }

    public override int                 ImageId             { get { return mId; } }
    public Graphics.ImageRectType       GlyphType           { get { return mGlyphType; } }
    public Color                        Color               { get { return mColor; } }
    public Color                        BorderColor         { get { return mBorderColor; } }

    public override bool           CanMerge(ITextureRect texRect)
    {
        return false; // never merge glyphs
    }
}
