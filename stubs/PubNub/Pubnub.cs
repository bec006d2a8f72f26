// Stand-in for the PubNub SDK (3.x for Unity; a messaging service, not rebuilt). A subscriber is
// told of its connection and of each message published to the channel after it (as [message,
// timetoken, channel]), in this process; the history answers the channel's last messages (as
// [[{"message":..,"timetoken":..}], first, last] when the time tokens are asked for). The messages
// are kept in pubnub.json in the --data folder, so a second process sharing it finds them in the
// history. Publishing goes through the service's REST address, pubsub.pubnub.com, which this
// stand-in answers through WebHosts; its push address records the channels a device registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PubNubMessaging.Core
{
    public static class LoggingMethod
    {
        public enum Level
        {
            Off
        }
    }

    public enum ResponseType
    {
        Publish,
        DetailedHistory,
        HereNow,
        Leave,
        PresenceHeartbeat
    }

    public enum PubnubErrorSeverity
    {
        Info,
        Warn,
        Critical
    }

    public class PubnubWebRequest
    {
        public string RequestUri;
        public object Headers;
    }

    public class PubnubWebResponse
    {
        public object Headers;
    }

    public class PubnubClientError
    {
        public int StatusCode;
        public PubnubErrorSeverity Severity;
        public string Message;
        public Exception DetailedDotNetException;
        public bool IsDotNetException;
        public string MessageSource = "Client";
        public PubnubWebRequest PubnubWebRequest;
        public PubnubWebResponse PubnubWebResponse;
        public string Description;
        public string Channel;
        public DateTime ErrorDateTimeGMT = DateTime.UtcNow;
    }

    public class Pubnub
    {
        const int Kept = 500;
        static readonly List<KeyValuePair<string, Action<string>>> subscribers = new List<KeyValuePair<string, Action<string>>>();
        static int resets = -1;

        public Pubnub(string publishKey, string subscribeKey)
        {
            Register();
        }

        public string SessionUUID { get; set; }
        public LoggingMethod.Level PubnubLogLevel { get; set; }
        public bool EnableResumeOnReconnect { get; set; }

        /// <summary>The service's REST address answers in-process.</summary>
        public static void Register()
        {
            WebHosts.Register("pubsub.pubnub.com", Answer);
        }

        /// <summary>The subscriptions of an app started afresh are gone.</summary>
        static List<KeyValuePair<string, Action<string>>> Subscribers
        {
            get
            {
                if (resets != UnityEngine.Engine.Resets)
                {
                    subscribers.Clear();
                    resets = UnityEngine.Engine.Resets;
                }
                return subscribers;
            }
        }

        /// <summary>Subscribes to one channel, or to several separated by commas.</summary>
        public void Subscribe<T>(string channel, Action<string> userCallback, Action<string> connectCallback, Action<PubnubClientError> errorCallback)
        {
            foreach (string name in channel.Split(',').Where(c => c.Length > 0))
            {
                KeyValuePair<string, Action<string>> subscription = new KeyValuePair<string, Action<string>>(name, userCallback);
                if (Subscribers.Any(s => s.Key == name))
                {
                    UnityEngine.Engine.Post(() => errorCallback(new PubnubClientError { StatusCode = 112, Severity = PubnubErrorSeverity.Critical, Message = "Already subscribed", Channel = name }));
                    continue;
                }
                Subscribers.Add(subscription);
                UnityEngine.Engine.Post(() => connectCallback(new JArray(1, "Connected", name).ToString(Newtonsoft.Json.Formatting.None)));
            }
        }

        public void Unsubscribe<T>(string channel, Action<string> userCallback, Action<string> connectCallback, Action<string> disconnectCallback, Action<PubnubClientError> errorCallback)
        {
            foreach (string name in channel.Split(',').Where(c => c.Length > 0))
            {
                Subscribers.RemoveAll(s => s.Key == name);
                UnityEngine.Engine.Post(() => disconnectCallback(new JArray(0, "Unsubscribed from " + name, name).ToString(Newtonsoft.Json.Formatting.None)));
            }
        }

        /// <summary>The channel's last messages, oldest first; with their time tokens if asked.</summary>
        public void DetailedHistory<T>(string channel, int count, bool includeToken, Action<string> userCallback, Action<PubnubClientError> errorCallback)
        {
            JArray kept = (JArray)Load()["history"][channel] ?? new JArray();
            List<JToken> last = kept.Skip(Math.Max(0, kept.Count - count)).ToList();
            JArray found = new JArray(last.Select(m => includeToken ? m : m["message"]));
            long first = last.Count > 0 ? (long)last[0]["timetoken"] : 0, end = last.Count > 0 ? (long)last[last.Count - 1]["timetoken"] : 0;
            UnityEngine.Engine.Post(() => userCallback(new JArray(found, first, end).ToString(Newtonsoft.Json.Formatting.None)));
        }

        /// <summary>
        /// A message on the channel: into its history, then to its subscribers. The host's hook for
        /// another client's message too.
        /// </summary>
        public static long Publish(string channel, JToken message)
        {
            JObject state = Load();
            JObject history = (JObject)state["history"];
            JArray kept = (JArray)history[channel] ?? (JArray)(history[channel] = new JArray());
            // A time token counts 100 ns since 1970, one above the last kept, as the service's do.
            long token = Math.Max((DateTime.UtcNow - DateTime.UnixEpoch).Ticks, history.Properties().SelectMany(p => p.Value).Select(m => (long)m["timetoken"]).DefaultIfEmpty(0).Max() + 1);
            kept.Add(new JObject { ["message"] = message, ["timetoken"] = token });
            while (kept.Count > Kept)
                kept.RemoveAt(0);
            Save(state);
            foreach (KeyValuePair<string, Action<string>> subscription in Subscribers.Where(s => s.Key == channel).ToList())
                UnityEngine.Engine.Post(() => subscription.Value(new JArray(message, token.ToString(), channel).ToString(Newtonsoft.Json.Formatting.None)));
            return token;
        }

        /// <summary>The kept messages and push registrations, as the --data folder holds them now.</summary>
        static JObject Load()
        {
            string file = Path.Combine(UnityEngine.Engine.DataPath, "pubnub.json");
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject { ["history"] = new JObject(), ["push"] = new JObject() };
        }

        static void Save(JObject state)
        {
            File.WriteAllText(Path.Combine(UnityEngine.Engine.DataPath, "pubnub.json"), state.ToString());
        }

        /// <summary>
        /// The REST address: GET publish/{pub}/{sub}/0/{channel}/0/{message}, and the push
        /// registration GET v1/push/sub-key/{sub}/devices/{token}?add={channels}&amp;type={type}.
        /// </summary>
        static WebResponse Answer(WebRequest request)
        {
            string[] parts = request.Uri.AbsolutePath.Trim('/').Split('/');
            if (parts.Length == 7 && parts[0] == "publish")
            {
                JToken message;
                try
                {
                    message = JToken.Parse(Uri.UnescapeDataString(parts[6]));
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    return new WebResponse { StatusCode = 400, Body = new JArray(0, "Invalid JSON").ToString(Newtonsoft.Json.Formatting.None) };
                }
                long token = Publish(Uri.UnescapeDataString(parts[4]), message);
                return new WebResponse { Body = new JArray(1, "Sent", token.ToString()).ToString(Newtonsoft.Json.Formatting.None) };
            }
            string add = request.Uri.Query.TrimStart('?').Split('&').Where(p => p.StartsWith("add=")).Select(p => Uri.UnescapeDataString(p.Substring(4))).FirstOrDefault();
            if (parts.Length == 6 && parts[0] == "v1" && parts[1] == "push" && parts[4] == "devices" && add != null)
            {
                JObject state = Load();
                JArray channels = (JArray)state["push"][parts[5]] ?? (JArray)(state["push"][parts[5]] = new JArray());
                foreach (string name in add.Split(',').Where(c => c.Length > 0 && !channels.Any(k => (string)k == c)))
                    channels.Add(name);
                Save(state);
                return new WebResponse { Body = new JArray(1, "Modified Channels", "Push").ToString(Newtonsoft.Json.Formatting.None) };
            }
            return new WebResponse { StatusCode = 400, Body = new JArray(0, "Invalid request").ToString(Newtonsoft.Json.Formatting.None) };
        }
    }
}
