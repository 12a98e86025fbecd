// Stand-in for the Prime31 Twitter plugin for Android: the plugin starts, but login and requests fail as not available.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class TwitterManager
	{
		public static event Action twitterInitializedEvent;
		public static event Action<string> loginSucceededEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;

		internal const string NOT_AVAILABLE = "Twitter is not available";

		internal static void RaiseInitialized()
		{
			if (twitterInitializedEvent != null)
				twitterInitializedEvent();
		}

		internal static void RaiseLoginFailed()
		{
			if (loginFailedEvent != null)
				loginFailedEvent(NOT_AVAILABLE);
		}

		internal static void RaiseRequestFailed()
		{
			if (requestDidFailEvent != null)
				requestDidFailEvent(NOT_AVAILABLE);
		}
	}

	public static class TwitterAndroid
	{
		public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
		{
			TwitterManager.RaiseInitialized();
		}

		public static bool isLoggedIn()
		{
			return false;
		}

		/// <summary>
		/// Prime31 opens a Twitter login dialog here; this stub opens none and raises
		/// loginFailedEvent with NOT_AVAILABLE at once, before the call returns.
		/// </summary>
		public static void showLoginDialog(bool useExternalBrowser)
		{
			TwitterManager.RaiseLoginFailed();
		}

		public static void logout()
		{
		}

		public static void postStatusUpdate(string status)
		{
			TwitterManager.RaiseRequestFailed();
		}

		public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
		{
			TwitterManager.RaiseRequestFailed();
		}
	}
}
