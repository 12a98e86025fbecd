/*
 * Enumerates target platforms and screen resolutions; the aliases share Any's or RES_ANY's value,
 * so they compare equal.
 */
namespace Gui
{
    public enum PlatformId
    {
        Pc,
        Ios,
        Android,
        Any,
        ANY = Any,
        common = Any
    }
    public enum Resolution
    {
        RES_1280x800,
        RES_1024x600,
        RES_800x480,
        RES_ANY,
        ANY = RES_ANY
    }
}
