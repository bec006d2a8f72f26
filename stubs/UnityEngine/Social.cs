// Stand-in for Unity's Social API (Google Play Games / Game Center, a sign-in service): its user is
// Play Games' once the app activates it (no one before), a score report is printed and fails, as
// Unity's does, for a local user not authenticated.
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

        /// <summary>The active platform's user: Play Games' once activated (its Activate makes it Social's platform).</summary>
        public static ILocalUser localUser
        {
            get { return (ILocalUser)GooglePlayGames.PlayGamesPlatform.Instance?.localUser ?? user; }
        }

        /// <summary>The platform's leaderboards: they open for a signed-in user.</summary>
        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social.ShowLeaderboardUI" + (localUser.authenticated ? "" : ": not signed in"));
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + score + " to " + board + (localUser.authenticated ? "" : ": not signed in"));
            callback?.Invoke(localUser.authenticated);
        }
    }
}
