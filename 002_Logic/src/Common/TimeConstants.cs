/// <summary>
/// Millisecond counts for one second (1000) and one hour (3,600,000).
/// </summary>
public static class Constant
{
    public const int MILISECONDS_IN_A_SECOND = 1000;
}

public static class HoursFormatter
{
    public const long MILLISECONDS_IN_HOUR = 60L * 60L * 1000L;
}
