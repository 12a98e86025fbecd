// Stand-in for the Google+ iOS native plugin bridge: every call answers with a "not available" failure.
using System;

public static class GooglePlusiOSManager
{
	const string NOT_AVAILABLE = "{\"success\":false,\"error\":{\"message\":\"Google+ is not available\"}}";

	public static void Init()
	{
	}

	public static void SignIn(Action<string> callback)
	{
		callback(NOT_AVAILABLE);
	}

	public static void SignOut()
	{
	}

	public static void LoadUserData(Action<string> callback)
	{
		callback(NOT_AVAILABLE);
	}

	public static void LoadFriends(Action<string> callback)
	{
		callback(NOT_AVAILABLE);
	}

	public static void Share(string url, Action<string> callback)
	{
		callback(NOT_AVAILABLE);
	}
}
