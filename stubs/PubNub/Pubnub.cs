// Stand-in for the PubNub SDK (3.x for Unity; a messaging service, not rebuilt): channels kept in
// memory in this process. A subscriber is told of its connection and of each message published to
// the channel after it (as [message, timetoken, channel]); the history answers the channel's last
// messages (as [[messages], first, last]). Publishing goes through the service's REST address,
// pubsub.pubnub.com, which this stand-in answers through WebHosts.
using System;
using System.Collections.Generic;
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
        static readonly Dictionary<string, List<JToken>> history = new Dictionary<string, List<JToken>>();
        static readonly Dictionary<string, List<Action<string>>> subscribers = new Dictionary<string, List<Action<string>>>();
        static long timetoken;

        public Pubnub(string publishKey, string subscribeKey)
        {
            WebHosts.Register("pubsub.pubnub.com", Answer);
        }

        public string SessionUUID { get; set; }
        public LoggingMethod.Level PubnubLogLevel { get; set; }
        public bool EnableResumeOnReconnect { get; set; }

        /// <summary>Subscribes to one channel, or to several separated by commas.</summary>
        public void Subscribe<T>(string channel, Action<string> userCallback, Action<string> connectCallback, Action<PubnubClientError> errorCallback)
        {
            foreach (string name in channel.Split(',').Where(c => c.Length > 0))
            {
                if (!subscribers.ContainsKey(name))
                    subscribers[name] = new List<Action<string>>();
                if (subscribers[name].Contains(userCallback))
                {
                    UnityEngine.Engine.Post(() => errorCallback(new PubnubClientError { StatusCode = 112, Severity = PubnubErrorSeverity.Critical, Message = "Already subscribed", Channel = name }));
                    continue;
                }
                subscribers[name].Add(userCallback);
                UnityEngine.Engine.Post(() => connectCallback(new JArray(1, "Connected", name).ToString(Newtonsoft.Json.Formatting.None)));
            }
        }

        public void Unsubscribe<T>(string channel, Action<string> userCallback, Action<string> connectCallback, Action<string> disconnectCallback, Action<PubnubClientError> errorCallback)
        {
            foreach (string name in channel.Split(',').Where(c => c.Length > 0))
            {
                subscribers.Remove(name);
                UnityEngine.Engine.Post(() => disconnectCallback(new JArray(0, "Unsubscribed from " + name, name).ToString(Newtonsoft.Json.Formatting.None)));
            }
        }

        public void DetailedHistory<T>(string channel, int count, bool reverse, Action<string> userCallback, Action<PubnubClientError> errorCallback)
        {
            List<JToken> messages;
            history.TryGetValue(channel, out messages);
            JArray found = new JArray((messages ?? new List<JToken>()).Skip(Math.Max(0, (messages?.Count ?? 0) - count)));
            UnityEngine.Engine.Post(() => userCallback(new JArray(found, 0, timetoken, channel).ToString(Newtonsoft.Json.Formatting.None)));
        }

        static void Publish(string channel, JToken message)
        {
            if (!history.ContainsKey(channel))
                history[channel] = new List<JToken>();
            history[channel].Add(message);
            long token = ++timetoken;
            List<Action<string>> callbacks;
            if (subscribers.TryGetValue(channel, out callbacks))
                foreach (Action<string> callback in callbacks.ToList())
                    UnityEngine.Engine.Post(() => callback(new JArray(message, token.ToString(), channel).ToString(Newtonsoft.Json.Formatting.None)));
        }

        /// <summary>The REST address: GET publish/{pub}/{sub}/0/{channel}/0/{message}.</summary>
        static WebResponse Answer(WebRequest request)
        {
            string[] parts = request.Uri.AbsolutePath.Trim('/').Split('/');
            if (parts.Length == 7 && parts[0] == "publish")
            {
                Publish(Uri.UnescapeDataString(parts[4]), JToken.Parse(Uri.UnescapeDataString(parts[6])));
                return new WebResponse { Body = new JArray(1, "Sent", timetoken.ToString()).ToString(Newtonsoft.Json.Formatting.None) };
            }
            return new WebResponse { StatusCode = 400, Body = new JArray(0, "Invalid request").ToString(Newtonsoft.Json.Formatting.None) };
        }
    }
}
