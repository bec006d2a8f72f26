// Stand-in for Unity's Social API (Google Play Games / Game Center, a sign-in service): no one is
// signed in to it here, so a score report fails, as Unity's does for a local user not
// authenticated.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated
            {
                get { return false; }
            }
        }

        static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>The platform's leaderboards: the user is not signed in, so nothing opens.</summary>
        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social.ShowLeaderboardUI: not signed in");
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + score + " to " + board + ": not signed in");
            callback?.Invoke(user.authenticated);
        }
    }
}
