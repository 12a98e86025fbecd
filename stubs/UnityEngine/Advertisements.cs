// Stands in for the Unity engine: Unity Ads (beside the first commit's enums in 002_Logic/src/UnityEngine/Advertisements); no ad is ever ready.
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public bool pause { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported
        {
            get { return Application.isEditor; }
        }

        public static bool isInitialized { get; private set; }
        public static bool allowPrecache { get; set; }

        public static void Initialize(string appId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool isReady(string zoneId = null)
        {
            return false;
        }

        /// <summary>No ad is ever ready, so a show fails at once.</summary>
        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            if (options != null && options.resultCallback != null)
                options.resultCallback(ShowResult.Failed);
        }
    }
}

namespace UnityEngine.Advertisements.Optional
{
    public class ShowOptionsExtended : ShowOptions
    {
        public string gamerSid { get; set; }
    }
}
