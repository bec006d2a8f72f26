using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// The app's analytics: its events go to Unity Analytics.
/// </summary>
public static class AdvancedLogger
{
    public static void LogEvent(string eventName, Dictionary<string, object> data)
    {
        LogEvent(eventName, data, true);
    }

    /// <summary>
    /// withHeader adds the app's version and the user's id to the event's data.
    /// </summary>
    public static void LogEvent(string eventName, Dictionary<string, object> data, bool withHeader)
    {
        if (withHeader)
        {
            data["version"] = Application.version;
            data["userId"] = Auth.Instance.UserId;
        }
        Analytics.CustomEvent(eventName, data);
    }

    /// <summary>
    /// The event a session starts with: who runs which version on which platform.
    /// </summary>
    public static void LogHeaderEvent()
    {
        LogEvent("header", new Dictionary<string, object> { { "platform", Application.platform.ToString() } });
    }
}
