// Stand-in for the Facebook SDK for Unity (a sign-in service, not rebuilt): logging in succeeds
// only for the account the host was given (--facebook ID,NAME,EMAIL), else it is cancelled. The
// Graph API answers "me" from that account and "me/friends" from the friends the host gives
// (--facebook-friends "ID,NAME,IMAGE;...": a picture file each). As the SDK, it keeps its login
// across starts: the token and its account in the data folder until LogOut.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        bool Cancelled { get; }
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
        string RawResult { get; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
        public bool Cancelled { get { return ResultDictionary.ContainsKey("cancelled"); } }
        public string RawResult { get { return Newtonsoft.Json.JsonConvert.SerializeObject(ResultDictionary); } }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
    }

    public static class FB
    {
        static string[] account;
        static string[][] friends = new string[0][];
        static readonly Dictionary<string, string[]> tokens = new Dictionary<string, string[]>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        public static string GraphApiVersion { get { return "v3.1"; } }

        /// <summary>The host's --facebook account: the one user who can log in; null for none.</summary>
        public static void SetDeviceAccount(string id, string name, string email)
        {
            account = id == null ? null : new[] { id, name, email };
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>The host's --facebook-friends: the account's friends (ID,NAME,IMAGE;...); null for none.</summary>
        public static void SetDeviceFriends(string list)
        {
            friends = (list ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split(',', 3)).ToArray();
        }

        /// <summary>The account (id, name, email) a token was issued for, as Facebook's server knows it.</summary>
        internal static string[] AccountOf(string token)
        {
            string[] found;
            return token != null && tokens.TryGetValue(token, out found) ? found : null;
        }

        public static void Init(string appId, string clientToken, InitDelegate onInitComplete)
        {
            Init(onInitComplete);
        }

        static string SessionFile
        {
            get { return Path.Combine(UnityEngine.Engine.DataPath, "facebook-session"); }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (File.Exists(SessionFile))
            {
                string[] kept = File.ReadAllLines(SessionFile);
                tokens[kept[0]] = kept.Skip(1).ToArray();
                AccessToken.CurrentAccessToken = new AccessToken { TokenString = kept[0], UserId = kept[1] };
            }
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result = new Result { ResultDictionary = new Dictionary<string, object>() };
            if (account == null)
            {
                result.ResultDictionary["cancelled"] = true;
            }
            else
            {
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = account;
                AccessToken.CurrentAccessToken = new AccessToken { TokenString = token, UserId = account[0] };
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.ResultDictionary["access_token"] = token;
                File.WriteAllLines(SessionFile, new[] { token }.Concat(account));
            }
            UnityEngine.Engine.Post(() => callback(result));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            File.Delete(SessionFile);
        }

        /// <summary>The Graph API: "me" answers the logged-in account, "me/friends" its friends (id, first_name, picture.data.url).</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            Result result = new Result { ResultDictionary = new Dictionary<string, object>() };
            string[] user = AccessToken.CurrentAccessToken == null ? null : AccountOf(AccessToken.CurrentAccessToken.TokenString);
            string path = query.TrimStart('/').Split('?')[0];
            if (user == null)
                result.Error = "An active access token must be used to query information about the current user.";
            else if (path == "me")
            {
                result.ResultDictionary["id"] = user[0];
                result.ResultDictionary["name"] = user[1];
                result.ResultDictionary["email"] = user[2];
            }
            else if (path == "me/friends")
                result.ResultDictionary["data"] = friends.Select(f => (object)new Dictionary<string, object>
                {
                    ["id"] = f[0],
                    ["first_name"] = f[1],
                    ["picture"] = new Dictionary<string, object> { ["data"] = new Dictionary<string, object> { ["url"] = new Uri(Path.GetFullPath(f[2])).AbsoluteUri } }
                }).ToList();
            else
                result.Error = "Unknown path components: /" + path;
            UnityEngine.Engine.Post(() => callback(result));
        }
    }

    public static class Utilities
    {
        public static string ToStringNullOk(object obj)
        {
            return obj == null ? "null" : obj.ToString();
        }
    }
}
