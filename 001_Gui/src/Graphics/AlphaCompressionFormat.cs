/// <summary>
/// How a texture rect carries its alpha: an atlas with a separate alpha texture stores it folded,
/// scaled or at max; RGBA keeps it in the colour texture; NoAlpha has none.
/// </summary>
public enum AlphaCompressionFormat
{
    none = 0,
    fold = 1,
    scale = 2,
    max = 3,
    RGBA = 4,
    NoAlpha = 5,

    None = none,
    NONE = none,
    acfNONE = none,
}
