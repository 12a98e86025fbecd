using UnityEngine;
namespace Graphics
{
    public enum HorzAlign
    {
        left = -1,
        center = 0,
        right = 1,
        width = 2,
        Left = left,
        Center = center,
        Right = right,
        Width = width,
        LEFT = left,
        hAlignLeft = left,
        hAlignCenter = center,
        Min = left,
        Max = right,
        // Unset alignments lay text out from the left.
        Default = left,
        Auto = left,
        Invalid = left
    }
    public enum VertAlign
    {
        top = -1,
        center = 0,
        bottom = 1,
        Top = top,
        Center = center,
        Bottom = bottom,
        Middle = center,
        BOTTOM = bottom,
        // Unset alignments lay text out from the top.
        Default = top,
        Invalid = top
    }
    public enum ImageRectType
    {
        Image,
        GlyphChannel1,
        GlyphChannel2,
        /// <summary>
        /// Set explicitly to 4, so no member of this enum has value 3.
        /// </summary>
        GlyphWithBorder = 4,
        // Plain quads (fills, images) against glyphs read from the first or second channel pair,
        // with the border flag on top.
        NORMAL = Image,
        RENDER_NORMAL = GlyphChannel1,
        RENDER_BORDER = GlyphWithBorder,
        Colored = Image,
        Tex = GlyphChannel1,
        ColoredTex = GlyphChannel2,
        Bordered = GlyphWithBorder
    }
}
