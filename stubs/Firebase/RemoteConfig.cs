// Stand-in for Firebase Remote Config (a game's server, not rebuilt): the server holds no remote
// values, so a fetch completes at once (succeeds, while the app is online) and every key answers
// the default the app set for it; a key without one answers 0, false or "".
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public struct ConfigValue
    {
        readonly object value;

        internal ConfigValue(object value)
        {
            this.value = value;
        }

        public long LongValue
        {
            get { return value == null ? 0 : Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture); }
        }
    }

    public sealed class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; } = FetchFailureReason.Invalid;
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
        static ConfigInfo info = new ConfigInfo();
        static int run;

        /// <summary>A new run of the player starts with no defaults and no fetch.</summary>
        static void Follow()
        {
            if (run != Run.Current)
            {
                run = Run.Current;
                defaults.Clear();
                info = new ConfigInfo();
            }
        }

        public static ConfigInfo Info
        {
            get
            {
                Follow();
                return info;
            }
        }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            Follow();
            foreach (KeyValuePair<string, object> pair in values)
                defaults[pair.Key] = pair.Value;
        }

        public static ConfigValue GetValue(string key)
        {
            Follow();
            object value;
            return new ConfigValue(defaults.TryGetValue(key, out value) ? value : null);
        }

        /// <summary>Completes at once: the server has no values to send; offline it fails.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Follow();
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                info.LastFetchStatus = LastFetchStatus.Failure;
                info.LastFetchFailureReason = FetchFailureReason.Error;
                return Done.Fail("The client is offline");
            }
            info.LastFetchStatus = LastFetchStatus.Success;
            info.FetchTime = DateTime.UtcNow;
            return Done.Ok();
        }

        /// <summary>No fetched values differ from the defaults: nothing new to activate.</summary>
        public static bool ActivateFetched()
        {
            Follow();
            return false;
        }
    }
}
