// Stands in for the Unity engine: Social and Game Center sign-in; no player is ever signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    internal sealed class LocalUser : ILocalUser
    {
        public string userName { get { return ""; } }
        public string id { get { return ""; } }
        public Texture2D image { get { return null; } }
        public bool authenticated { get { return false; } }

        /// <summary>
        /// The callback runs at once with false, inside this call, whereas Unity's Game Center
        /// platform answers later, after the sign-in attempt.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value)
        {
        }
    }
}

namespace UnityEngine
{
    /// <summary>No service is signed in: the local user stays unauthenticated and every report fails.</summary>
    public static class Social
    {
        private static readonly SocialPlatforms.ILocalUser sLocalUser = new SocialPlatforms.LocalUser();

        public static SocialPlatforms.ILocalUser localUser
        {
            get { return sLocalUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            callback(false);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback(false);
        }

        public static void ShowAchievementsUI()
        {
        }

        public static void ShowLeaderboardUI()
        {
        }
    }
}
