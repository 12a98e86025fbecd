namespace Graphics
{
    /// <summary>
    /// Glyphs of the base pack sit in the first channel pair of the font texture; the others are
    /// drawn from the second.
    /// </summary>
    public static class GlyphPack
    {
        public const Glyph.PackCannels BasePack = Glyph.PackCannels.Pack_RA_to_RG;
    }
}
