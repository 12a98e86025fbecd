/*
 * Kinds of station change notice; Error is zero, so it is the default.
 */
namespace Radio
{
    public enum StationChanged
    {
        Error = 0,
        Play,
        Stop,
        Track,
        BeforePlay,
        NextAfterError
    }
}
