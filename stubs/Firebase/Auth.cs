// Stand-in for Firebase Authentication (a game's server, not rebuilt): anonymous, email/password
// and Facebook users kept in firebase-auth.json in the data folder with the signed-in uid and the
// mails "sent" (each also printed as one line). Failures carry the real service's messages. For
// a new user, and for a Facebook link, it also writes what the back end's functions write to the
// database (usersPublic/usersPrivate records).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Firebase.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Auth
{
    public sealed class FirebaseAuth
    {
        static readonly FirebaseAuth instance = new FirebaseAuth();

        FirebaseAuth()
        {
        }

        public static FirebaseAuth DefaultInstance
        {
            get { return instance; }
        }

        /// <summary>The signed-in user (the same object until the user changes); null when signed out.</summary>
        public FirebaseUser CurrentUser
        {
            get { return Users.Current; }
        }

        /// <summary>Raised on the main thread when the signed-in user changes.</summary>
        public event EventHandler StateChanged
        {
            add { Users.StateHandlers.Add(value); }
            remove { Users.StateHandlers.Remove(value); }
        }

        /// <summary>A new anonymous user; when the signed-in user is anonymous already, that one.</summary>
        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            FirebaseUser current = Users.Current;
            if (current != null && current.IsAnonymous)
                return Done.Ok(current);
            UserRecord record = Users.Create(true, null);
            return Done.Ok(Users.SignIn(record));
        }

        public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            string error = Users.CheckEmail(email);
            if (error == null && string.IsNullOrEmpty(password))
                error = Users.MissingPassword;
            if (error != null)
                return Done.Fail<FirebaseUser>(error);
            UserRecord record = Users.ByEmail(email);
            if (record == null)
                return Done.Fail<FirebaseUser>(Users.UserNotFound);
            if (record.password != password)
                return Done.Fail<FirebaseUser>(Users.WrongPassword);
            return Done.Ok(Users.SignIn(record));
        }

        /// <summary>Email or Facebook; a Facebook account with no user yet gets a new one.</summary>
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (credential == null)
                return Done.Fail<FirebaseUser>(Users.InvalidCredential);
            if (credential.facebookToken == null)
                return SignInWithEmailAndPasswordAsync(credential.email, credential.password);
            string[] account = Facebook.Unity.FB.AccountOf(credential.facebookToken);
            if (account == null)
                return Done.Fail<FirebaseUser>(Users.InvalidCredential);
            UserRecord record = Users.ByFacebook(account[0]);
            if (record == null)
            {
                string email = string.IsNullOrEmpty(account[2]) ? null : account[2];
                if (email != null && Users.ByEmail(email) != null)
                    return Done.Fail<FirebaseUser>("An account already exists with the same email address but different sign-in credentials. Sign in using a provider associated with this email address.");
                record = Users.Create(false, r =>
                {
                    r.email = email;
                    r.displayName = account[1];
                    r.facebookId = account[0];
                });
            }
            FirebaseUser user = Users.SignIn(record);
            Users.FacebookLinked(record);
            return Done.Ok(user);
        }

        public Task SendPasswordResetEmailAsync(string email)
        {
            string error = Users.CheckEmail(email);
            if (error != null)
                return Done.Fail(error);
            UserRecord record = Users.ByEmail(email);
            if (record == null)
                return Done.Fail(Users.UserNotFound);
            Users.Mail("resetPassword", record.email, "password reset");
            return Done.Ok();
        }

        public void SignOut()
        {
            Users.SignIn(null);
        }
    }

    public sealed class FirebaseUser
    {
        readonly string uid;

        internal FirebaseUser(string uid)
        {
            this.uid = uid;
        }

        UserRecord Record
        {
            get { return Users.ByUid(uid) ?? new UserRecord { uid = uid }; }
        }

        public string UserId
        {
            get { return uid; }
        }

        public bool IsAnonymous
        {
            get { return Record.anonymous; }
        }

        /// <summary>Empty when the user has none.</summary>
        public string DisplayName
        {
            get { return Record.displayName ?? ""; }
        }

        /// <summary>Empty when the user has none.</summary>
        public string Email
        {
            get { return Record.email ?? ""; }
        }

        public Uri PhotoUrl
        {
            get { return string.IsNullOrEmpty(Record.photoUrl) ? null : new Uri(Record.photoUrl); }
        }

        public bool IsEmailVerified
        {
            get { return Record.emailVerified; }
        }

        /// <summary>One entry a sign-in provider: "password" for email, "facebook.com".</summary>
        public IEnumerable<IUserInfo> ProviderData
        {
            get
            {
                List<IUserInfo> list = new List<IUserInfo>();
                UserRecord r = Record;
                if (r.email != null && r.password != null)
                    list.Add(new ProviderInfo("password"));
                if (r.facebookId != null)
                    list.Add(new ProviderInfo("facebook.com"));
                return list;
            }
        }

        /// <summary>Reads the user back from the auth file (where a test may have marked the email verified).</summary>
        public Task ReloadAsync()
        {
            Users.Reload();
            return Users.ByUid(uid) == null ? Done.Fail(Users.UserNotFound) : Done.Ok();
        }

        public Task SendEmailVerificationAsync()
        {
            UserRecord r = Users.ByUid(uid);
            if (r == null)
                return Done.Fail(Users.UserNotFound);
            if (r.email == null)
                return Done.Fail(Users.MissingEmail);
            Users.Mail("verifyEmail", r.email, "verification");
            return Done.Ok();
        }

        public Task UpdateEmailAsync(string email)
        {
            UserRecord r = Users.ByUid(uid);
            if (r == null)
                return Done.Fail(Users.UserNotFound);
            // No recent sign-in is required here, unlike Firebase, which refuses an email change
            // with a requires-recent-login error when the last sign-in is too old.
            string error = Users.CheckEmail(email);
            if (error == null && Users.ByEmail(email) != null && Users.ByEmail(email) != r)
                error = Users.EmailInUse;
            if (error != null)
                return Done.Fail(error);
            Users.Change(r, x =>
            {
                x.email = email;
                x.emailVerified = false;
            });
            return Done.Ok();
        }

        public Task UpdatePasswordAsync(string password)
        {
            UserRecord r = Users.ByUid(uid);
            if (r == null)
                return Done.Fail(Users.UserNotFound);
            // No recent sign-in is required here, unlike Firebase, which refuses a password change
            // with a requires-recent-login error when the last sign-in is too old.
            if (password == null || password.Length < 6)
                return Done.Fail(Users.WeakPassword);
            Users.Change(r, x => x.password = password);
            return Done.Ok();
        }

        /// <summary>Sets what the profile gives; a null field stays as it was, an empty one clears it.</summary>
        public Task UpdateUserProfileAsync(UserProfile profile)
        {
            UserRecord r = Users.ByUid(uid);
            if (r == null)
                return Done.Fail(Users.UserNotFound);
            Users.Change(r, x =>
            {
                if (profile.DisplayName != null)
                    x.displayName = profile.DisplayName.Length == 0 ? null : profile.DisplayName;
                if (profile.PhotoUrl != null)
                    x.photoUrl = profile.PhotoUrl.OriginalString.Length == 0 ? null : profile.PhotoUrl.ToString();
            });
            return Done.Ok();
        }

        /// <summary>Adds an email/password or Facebook sign-in to this user, keeping its uid.</summary>
        public Task<FirebaseUser> LinkWithCredentialAsync(Credential credential)
        {
            UserRecord r = Users.ByUid(uid);
            if (r == null)
                return Done.Fail<FirebaseUser>(Users.UserNotFound);
            if (credential == null)
                return Done.Fail<FirebaseUser>(Users.InvalidCredential);
            if (credential.facebookToken == null)
            {
                string error = Users.CheckEmail(credential.email);
                if (error == null && (credential.password == null || credential.password.Length < 6))
                    error = Users.WeakPassword;
                if (error == null && r.password != null)
                    error = Users.AlreadyLinked;
                if (error == null && Users.ByEmail(credential.email) != null && Users.ByEmail(credential.email) != r)
                    error = Users.EmailInUse;
                if (error != null)
                    return Done.Fail<FirebaseUser>(error);
                Users.Change(r, x =>
                {
                    x.email = credential.email;
                    x.password = credential.password;
                    x.anonymous = false;
                });
                return Done.Ok(this);
            }
            string[] account = Facebook.Unity.FB.AccountOf(credential.facebookToken);
            if (account == null)
                return Done.Fail<FirebaseUser>(Users.InvalidCredential);
            UserRecord owner = Users.ByFacebook(account[0]);
            if (owner != null && owner != r)
                return Done.Fail<FirebaseUser>(Users.CredentialInUse);
            if (r.facebookId != null)
                return Done.Fail<FirebaseUser>(Users.AlreadyLinked);
            Users.Change(r, x =>
            {
                x.facebookId = account[0];
                x.anonymous = false;
                if (x.displayName == null)
                    x.displayName = account[1];
                if (x.email == null && !string.IsNullOrEmpty(account[2]) && Users.ByEmail(account[2]) == null)
                    x.email = account[2];
            });
            Users.FacebookLinked(r);
            return Done.Ok(this);
        }
    }

    public interface IUserInfo
    {
        string ProviderId { get; }
    }

    sealed class ProviderInfo : IUserInfo
    {
        internal ProviderInfo(string providerId)
        {
            ProviderId = providerId;
        }

        public string ProviderId { get; private set; }
    }

    public sealed class UserProfile
    {
        public string DisplayName { get; set; }
        public Uri PhotoUrl { get; set; }
    }

    /// <summary>An email/password pair or a Facebook access token, checked when used.</summary>
    public sealed class Credential
    {
        internal string email;
        internal string password;
        internal string facebookToken;

        internal Credential()
        {
        }
    }

    public static class EmailAuthProvider
    {
        public static Credential GetCredential(string email, string password)
        {
            return new Credential { email = email, password = password };
        }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken)
        {
            return new Credential { facebookToken = accessToken ?? "" };
        }
    }

    /// <summary>A user as the auth file keeps it.</summary>
    sealed class UserRecord
    {
        public string uid;
        public string email;
        public string password;
        public bool anonymous;
        public string displayName;
        public string photoUrl;
        public bool emailVerified;
        public string facebookId;
    }

    sealed class MailRecord
    {
        public string kind;
        public string to;
    }

    sealed class AuthFile
    {
        public List<UserRecord> users = new List<UserRecord>();
        public string currentUser;
        public List<MailRecord> mails = new List<MailRecord>();
    }

    /// <summary>The auth file, loaded on first use and for each new run, saved on every change.</summary>
    static class Users
    {
        internal const string WrongPassword = "The password is invalid or the user does not have a password.";
        internal const string UserNotFound = "There is no user record corresponding to this identifier. The user may have been deleted.";
        internal const string EmailInUse = "The email address is already in use by another account.";
        internal const string CredentialInUse = "This credential is already associated with a different user account.";
        internal const string BadEmail = "The email address is badly formatted.";
        internal const string MissingEmail = "An email address must be provided.";
        internal const string MissingPassword = "A password must be provided.";
        internal const string WeakPassword = "The given password is invalid.";
        internal const string InvalidCredential = "The supplied auth credential is malformed or has expired.";
        internal const string AlreadyLinked = "User has already been linked to the given provider.";

        const string UidChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.Indented };
        static readonly Dictionary<string, FirebaseUser> objects = new Dictionary<string, FirebaseUser>();
        static readonly List<EventHandler> stateHandlers = new List<EventHandler>();
        static AuthFile file;
        static int run;

        static string FilePath
        {
            get { return Path.Combine(Engine.DataPath, "firebase-auth.json"); }
        }

        static AuthFile Data
        {
            get
            {
                int current = Run.Current;
                if (run != current)
                {
                    run = current;
                    objects.Clear();
                    stateHandlers.Clear();
                    Reload();
                }
                return file;
            }
        }

        internal static List<EventHandler> StateHandlers
        {
            get
            {
                AuthFile unused = Data;
                return stateHandlers;
            }
        }

        internal static void Reload()
        {
            file = File.Exists(FilePath) ? JsonConvert.DeserializeObject<AuthFile>(File.ReadAllText(FilePath), settings) : new AuthFile();
        }

        static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(file, settings));
        }

        internal static FirebaseUser Current
        {
            get { return Object(Data.currentUser); }
        }

        static FirebaseUser Object(string uid)
        {
            if (uid == null || ByUid(uid) == null)
                return null;
            FirebaseUser user;
            if (!objects.TryGetValue(uid, out user))
                objects[uid] = user = new FirebaseUser(uid);
            return user;
        }

        internal static UserRecord ByUid(string uid)
        {
            return Data.users.FirstOrDefault(u => u.uid == uid);
        }

        internal static UserRecord ByEmail(string email)
        {
            return Data.users.FirstOrDefault(u => u.email != null && string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase));
        }

        internal static UserRecord ByFacebook(string id)
        {
            return Data.users.FirstOrDefault(u => u.facebookId == id);
        }

        /// <summary>Null when the address will do; else the service's message.</summary>
        internal static string CheckEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return MissingEmail;
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+$") ? null : BadEmail;
        }

        internal static void Change(UserRecord record, Action<UserRecord> change)
        {
            AuthFile unused = Data;
            change(record);
            Save();
        }

        /// <summary>Makes a user and, as the back end does for a new user, its database records.</summary>
        internal static UserRecord Create(bool anonymous, Action<UserRecord> fill)
        {
            UserRecord record = new UserRecord { uid = NewUid(), anonymous = anonymous };
            if (fill != null)
                fill(record);
            Data.users.Add(record);
            Save();
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            JObject usersPrivate = new JObject { ["createdAt"] = now, ["isEmailVerified"] = false, ["facebookConnected"] = false };
            if (record.email != null)
                usersPrivate["email"] = record.email;
            Tree.Write(new[]
            {
                new KeyValuePair<string[], JToken>(new[] { "usersPublic", record.uid }, new JObject
                {
                    ["createdAt"] = now,
                    ["experience"] = 0,
                    ["level"] = 1,
                    ["matchCount"] = 0,
                    ["online"] = false,
                    ["hasInceptor"] = false
                }),
                new KeyValuePair<string[], JToken>(new[] { "usersPrivate", record.uid }, usersPrivate)
            });
            return record;
        }

        /// <summary>What the back end writes when a Facebook account is linked to a user.</summary>
        internal static void FacebookLinked(UserRecord record)
        {
            Tree.Write(new[]
            {
                new KeyValuePair<string[], JToken>(new[] { "usersPrivate", record.uid, "facebookConnected" }, true),
                new KeyValuePair<string[], JToken>(new[] { "usersPrivate", record.uid, "facebookId" }, record.facebookId)
            });
        }

        static string NewUid()
        {
            char[] uid = new char[28];
            for (int i = 0; i < uid.Length; i++)
                uid[i] = UidChars[RandomNumberGenerator.GetInt32(UidChars.Length)];
            return new string(uid);
        }

        /// <summary>Makes the record's user the signed-in one (null signs out); StateChanged follows at the next frame when it changed.</summary>
        internal static FirebaseUser SignIn(UserRecord record)
        {
            string uid = record == null ? null : record.uid;
            if (Data.currentUser != uid)
            {
                file.currentUser = uid;
                Save();
                int posted = run;
                Engine.Post(() =>
                {
                    if (Run.Current != posted)
                        return;
                    foreach (EventHandler handler in stateHandlers.ToList())
                        handler(FirebaseAuth.DefaultInstance, EventArgs.Empty);
                });
            }
            return Object(uid);
        }

        internal static void Mail(string kind, string to, string what)
        {
            Data.mails.Add(new MailRecord { kind = kind, to = to });
            Save();
            Debug.Log("Firebase Auth: " + what + " mail sent to " + to);
        }
    }
}
