// Stand-in for the AppsFlyer attribution SDK: a service not rebuilt here, so it records nothing.
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
	public static void setAppsFlyerKey(string key)
	{
	}

	public static void trackAppLaunch()
	{
	}

	public static void setCurrencyCode(string currencyCode)
	{
	}

	public static void trackEvent(string eventName)
	{
	}

	public static void trackEvent(string eventName, string eventValue)
	{
	}
}
