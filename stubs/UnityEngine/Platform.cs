// Stand-in for the platform services the app asks for: Android's runtime permissions (the phone
// grants what is asked, and it is printed) and Unity Analytics (each event is printed).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";

        static readonly HashSet<string> granted = new HashSet<string>();

        internal static void Reset()
        {
            granted.Clear();
        }

        public static bool HasUserAuthorizedPermission(string permission)
        {
            return granted.Contains(permission);
        }

        public static void RequestUserPermission(string permission)
        {
            Debug.Log("Android permission asked: " + permission + ", granted");
            granted.Add(permission);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        AnalyticsDisabled
    }

    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static bool deviceStatsEnabled { get; set; }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!enabled)
                return AnalyticsResult.AnalyticsDisabled;
            Debug.Log("Analytics event " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
