// Stand-in for the Game Center native plugin bridge: no Game Center here, so authentication fails.
using System;
using UnityEngine;

namespace Tablets.Social.GameCenter
{
	public class Response
	{
		public bool success;
		public string error;
		public int code;
	}

	public class GameCenterManager : MonoBehaviour
	{
		public static GameObject gObject;

		public static event Action<Response> onAuthenticate;

		void Awake()
		{
			gObject = gameObject;
		}

		public static void Authenticate()
		{
			if (onAuthenticate != null)
				onAuthenticate(new Response { success = false, error = "Game Center is not available" });
		}
	}
}
