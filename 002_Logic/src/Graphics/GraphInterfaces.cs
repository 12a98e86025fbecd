using UnityEngine;
namespace Graphics
{
    public enum HorzAlign
    {
        left = -1,
        center = 0,
        right = 1,
        width = 2
    }
    public enum VertAlign
    {
        top = -1,
        center = 0,
        bottom = 1
    }
    public enum ImageRectType
    {
        Image,
        GlyphChannel1,
        GlyphChannel2,
        /// <summary>
        /// Set explicitly to 4, so no member of this enum has value 3.
        /// </summary>
        GlyphWithBorder = 4
    }
}
