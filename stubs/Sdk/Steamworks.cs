// Stand-in for the Steamworks wrapper: no Steam client here, so it does not initialize and has no player.
public static class Steamworks
{
	public static bool Initialize()
	{
		return false;
	}

	public static string GetPlayerName()
	{
		return string.Empty;
	}

	public static ulong GetSteamId()
	{
		return 0;
	}

	public static void Shutdown()
	{
	}
}
