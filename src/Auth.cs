/*
 * Wraps Firebase Authentication, Firebase Storage and the Facebook SDK behind one singleton. Start
 * initializes Facebook and then checks Firebase dependencies. Only when they are available does it
 * take FirebaseAuth.DefaultInstance, subscribe AuthStateChanged and set isInitialized, so any
 * method that touches auth needs that to have happened first. The cached user field is state
 * shared by the sign-in, link and state-change paths and read by the profile properties. Each
 * operation starts a Firebase task and reports through onSuccess or onFailure from inside its
 * ContinueWith continuation, usually passing the first inner exception's message on failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Facebook.Unity;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Storage;

public class Auth : IZSingleton<Auth> {

    /// <summary>
    /// Static, so every reference sees the same flag; AuthStateChanged writes it and IsLogged reads
    /// it.
    /// </summary>
    public static bool signedIn;

    /// <summary>
    /// Null until the dependency check in Start succeeds; methods that dereference it throw
    /// NullReferenceException if called earlier.
    /// </summary>
    private FirebaseAuth auth;
    /// <summary>
    /// Cached account: set from task.Result by the sign-in and link methods, and resynced to
    /// CurrentUser by AuthStateChanged.
    /// </summary>
    private FirebaseUser user;
    /// <summary>
    /// Facebook credential kept by LinkToFacebook so FacebookSignInToFirebase can reuse it after a
    /// failed link.
    /// </summary>
    private Credential credential;
    public bool isInitialized = false;

    [SerializeField] private bool debugIsAnonymous;
    [SerializeField] private string debugUserId;

    private string tokenPath = "authToken";

    public bool IsLogged {
        get { return signedIn; }
    }

    /// <summary>
    /// Asks FirebaseAuth.DefaultInstance directly instead of the cached user, and returns false
    /// when nobody is signed in.
    /// </summary>
    public bool IsAnonymous {
        get {
            if (FirebaseAuth.DefaultInstance.CurrentUser != null)
                return FirebaseAuth.DefaultInstance.CurrentUser.IsAnonymous;
            return false;
        }
    }

    /// <summary>
    /// Returns the literal text "null" when no user is cached, so database paths built from it get
    /// a "null" segment instead of throwing.
    /// </summary>
    public string UserId {
        get {
            if (user != null)
                return user.UserId;
            return "null";
        }
    }

    /// <summary>
    /// Falls back to "Anonym0us" both when no user is cached and when the account has an empty
    /// display name.
    /// </summary>
    public string DisplayName {
        get {
            if (user != null && !string.IsNullOrEmpty(user.DisplayName)) {
                return user.DisplayName;
            }
            return "Anonym0us";
        }
    }

    /// <summary>
    /// Never returns null: without a user or without a photo it returns the relative Uri "null",
    /// which callers can tell apart because IsAbsoluteUri is false.
    /// </summary>
    public Uri ProfilePicture {
        get {
            if (user != null) {
                if (user.PhotoUrl != null) {
                    return user.PhotoUrl;
                }
                else {
                    return new Uri("null", UriKind.Relative);
                }
            }
            return new Uri("null", UriKind.Relative);
        }
    }

    public string Mail {
        get {
            // Without a cached user the getter returns an empty string.
            if (user != null)
                return user.Email;
            else
                return string.Empty;
        }
    }

    public override void OnAwake()
    {
        // Keeps isInitialized false until Start's dependency check succeeds.
        isInitialized = false;
    }

    public void Start()
    {
        FB.Init(() => {
            Debug.Log("Facebook initialized");
            Debug.Log("FB SDK API version: " + FB.GraphApiVersion);
        },
        (result) => {
        });
        // Facebook and Firebase start independently; nothing here waits for FB.Init before the
        // Firebase check begins.
        Debug.Log("CheckAndFixDependenciesAsync()");
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                Debug.Log("Dependency resolved");
                auth = FirebaseAuth.DefaultInstance;
                auth.StateChanged += AuthStateChanged;
                // Runs the handler once immediately so signedIn and user reflect an account
                // Firebase already restored, not only later changes.
                AuthStateChanged(this, null);
                // Set last, after auth and the handler are in place, so a caller polling
                // isInitialized can use auth right away.
                isInitialized = true;
            }
            else
            {
                Debug.Log("Dependency failed");
                Debug.LogError(String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });
    }

    public void UserReload(Action onSuccess, Action<string> onFailure)
    {
        // Refreshes the current account from the server, which is how IsEmailVerified picks up a
        // verification done elsewhere; read AccountVerified after onSuccess. Needs a signed-in
        // CurrentUser.
        auth.CurrentUser.ReloadAsync().ContinueWith(task => {
            if (task.IsCanceled) {
                onFailure("Verification mail canceled");
            }
            else if (task.IsFaulted) {
                Debug.Log("an error occurred: " + task.Exception);
                onFailure(task.Exception.InnerExceptions[0].Message);
            } else if (task.IsCompleted) {
                onSuccess();
                Debug.Log("Verification mail successfully sent");
            }
        });
    }

    public bool AccountVerified
    {
        get
        {
            // Reads the live CurrentUser, so it throws when nobody is signed in and keeps its old
            // value until UserReload completes.
            return auth.CurrentUser.IsEmailVerified;
        }
    }

    public void SendVerificationMail(Action onSuccess, Action<string> onFailure) {
        // Uses the cached user; a null or anonymous user fails at once with the same message and
        // no task is started.
        if (user != null)
        {
            if (user.IsAnonymous) {
                onFailure("Anonymous cannot receive verification mail");
                return;
            }
            user.SendEmailVerificationAsync().ContinueWith(task => {
                if (task.IsCanceled) {
                    onFailure("Verification mail canceled");
                }
                else if (task.IsFaulted) {
                    Debug.Log("an error occurred: " + task.Exception);
                    onFailure(task.Exception.InnerExceptions[0].Message);
                } else if (task.IsCompleted) {
                    onSuccess();
                    Debug.Log("Verification mail successfully sent");
                }
            });
        }
        else
        {
            onFailure("Anonymous cannot receive verification mail");
        }
    }

    public void ForgotPasswordMail(string email, Action onSuccess, Action<string> onFailure)
    {
        // Needs no signed-in user, only an initialized auth; the failure text is a prefix plus the
        // first inner exception's message.
        auth.SendPasswordResetEmailAsync(email).ContinueWith((task) =>
        {
            if (task.IsCanceled)
            {
                onFailure("Something went wrong on sending the reset password email");
            }
            else if (task.IsFaulted)
            {
                onFailure("an error occurred on sending the reset password email: " + task.Exception.InnerExceptions[0].Message);
            }
            else if (task.IsCompleted)
            {
                onSuccess();
            }
        });
    }

    public void ChangeEmail(string email, Action onSuccess, Action<string> onFailure) {
        Debug.Log("trying to change email");
        auth.CurrentUser.UpdateEmailAsync(email).ContinueWith((task) => {
            if (task.IsCanceled)
            {
                onFailure("Something went wrong on changing your email");
            }
            else if (task.IsFaulted)
            {
                onFailure(task.Exception.InnerExceptions[0].Message);
                Debug.Log("-> " + task.Exception.InnerExceptions[0].Message);
            }
            else if (task.IsCompleted)
            {
                // Mirrors the new address into usersPrivate/<UserId>/email; onSuccess runs right
                // after starting this write, without waiting for its callback, which only logs.
                DataConnection.Instance.SetValue<string>(email, new string[] { Global.usersPrivate, Auth.Instance.UserId, "email" }, (x) => { Debug.Log("mail changed on usersPrivate"); });
                onSuccess();
                Debug.Log("mail changed");
            }
        });
    }

    public void ChangePassword(string password, Action onSuccess, Action<string> onFailure) {
        // Requires a signed-in CurrentUser; the first inner exception's message goes to onFailure.
        auth.CurrentUser.UpdatePasswordAsync(password).ContinueWith((task) => {
            if (task.IsCanceled)
            {
                onFailure("Something went wrong on changing your password");
            }
            else if (task.IsFaulted)
            {
                onFailure(task.Exception.InnerExceptions[0].Message);
            }
            else if (task.IsCompleted)
            {
                onSuccess();
            }
        });
    }

    public void UpdateDisplayName(String displayName, Action onSuccess, Action<string> onFailure)
    {
        // Shadows the field with the live CurrentUser; if nobody is signed in, neither callback is
        // invoked.
        FirebaseUser user = auth.CurrentUser;

        if (user != null)
        {
            UserProfile profile = new UserProfile
            {
                DisplayName = displayName,
            };
            user.UpdateUserProfileAsync(profile).ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    Debug.LogError("UpdateUserProfileAsync was canceled.");
                    onFailure("UpdateUserProfileAsync was canceled.");
                    return;
                }
                if (task.IsFaulted)
                {
                    Debug.LogError("UpdateUserProfileAsync encountered an error: " + task.Exception);
                    onFailure(task.Exception.InnerExceptions[0].Message);
                    return;
                }
                if (task.IsCompleted)
                {
                    // Unlike ChangeEmail, success waits for this write: onSuccess runs only when
                    // the database callback reports true for usersPublic/<UserId>/username.
                    DataConnection.Instance.SetValue<string>(displayName, new string[] { Global.usersPublic, Auth.Instance.UserId, "username" }, (x) =>
                    {
                        if (x)
                        {
                            Debug.Log("User profile name updated successfully.");
                            Debug.Log("username changed on usersPrivate");
                            onSuccess();
                        }
                        else
                        {
                            Debug.Log("an error occurred on setting user profile name");
                            onFailure("an error occurred on setting user profile name");
                        }
                    });
                }
            });
        }
    }

    public void UpdateProfilePhoto(String url, Action onSuccess, Action<string> onFailure)
    {
        // Only logs the outcome; onSuccess and onFailure are not invoked, so UploadPhoto can pass
        // null for both. new Uri(url) throws UriFormatException for a relative string.
        FirebaseUser user = auth.CurrentUser;
        if (user != null)
        {
            UserProfile profile = new UserProfile
            {
                PhotoUrl = new Uri(url),
            };
            user.UpdateUserProfileAsync(profile).ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    Debug.LogError("UpdateUserProfileAsync was canceled.");
                    return;
                }
                if (task.IsFaulted)
                {
                    Debug.LogError("UpdateUserProfileAsync encountered an error: " + task.Exception);
                    return;
                }

                Debug.Log("User profile photo updated successfully.");
            });
        }
    }

    /// <summary>
    /// Uploads the bytes to images/&lt;uid&gt;/thumbnail.jpg, so each upload replaces that user's
    /// previous one, then resolves the download URL, starts UpdateProfilePhoto with it and hands
    /// the same URL to onSuccess.
    /// </summary>
    public void UploadPhoto(byte[] data, Action<string> onSuccess, Action<string> onFailure) {
        byte[] data_ = data;
        FirebaseStorage storage = FirebaseStorage.DefaultInstance;
        StorageReference storage_ref = storage.GetReferenceFromUrl("gs://your-project-id.appspot.com");
        StorageReference photo_ref = storage_ref.Child("images/" + auth.CurrentUser.UserId + "/thumbnail.jpg");
        MetadataChange newMetadata = new MetadataChange();
        // Lets HTTP caches keep the public image for 300 seconds, and the content type labels the
        // bytes as JPEG.
        newMetadata.CacheControl = "public,max-age=300";
        newMetadata.ContentType = "image/jpeg";
        photo_ref.PutBytesAsync(data_, newMetadata)
            .ContinueWith((task) => {
                if (task.IsFaulted || task.IsCanceled) {
                    Debug.Log(task.Exception.ToString());
                    // Callbacks are null-checked here, unlike in the other methods.
                    if (onFailure != null)
                        onFailure(task.Exception.ToString());
                }
                else {
                    StorageMetadata metadata = task.Result;
                    metadata.Reference.GetDownloadUrlAsync().ContinueWith((downloadurl) => {
                        string url = downloadurl.Result.ToString();
                        Debug.Log("Finished uploading...");
                        Debug.Log("download url = " + url);
                        // The profile update is not awaited: onSuccess below can run before it
                        // finishes.
                        UpdateProfilePhoto(url, null, null);
                        if (onSuccess != null)
                            onSuccess(url);
                    });
                }
            });
    }

    //Starts a cutom sign-in
    public void SignInWithEmailAndPassword(string email, string password, Action onSuccess, Action<string> onFailure)
    {
        // user is assigned before onSuccess so UserId and DisplayName already describe the new
        // account inside the callback.
        auth.SignInWithEmailAndPasswordAsync(email, password).ContinueWith(task => {
            if (task.IsCanceled)
            {
                onFailure("[authentication][SignInWithEmailAndPassword] SignInWithEmailAndPasswordAsync was canceled.");
                return;
            }
            if (task.IsFaulted)
            {
                Debug.Log("[authentication][SignInWithEmailAndPassword] SignInWithEmailAndPasswordAsync encountered an error: " + task.Exception.InnerExceptions[0].Message);
                onFailure(task.Exception.InnerExceptions[0].Message);
                return;
            }
            if (task.IsCompleted)
            {
                user = task.Result;
                onSuccess();
                Debug.LogFormat("[authentication][SignInWithEmailAndPassword] User signed in successfully: {0} ({1})",
                user.DisplayName, user.UserId);

            }
        });
    }

    /// <summary>
    /// Creates no separate account: it links an email/password credential to the cached user, so an
    /// anonymous session must already exist, and that account keeps its UserId. On cancel only a
    /// log line is written and neither callback runs.
    /// </summary>
    public void SignUpWithEmailAndPassword(string email, string password, Action onSuccess, Action<string> onFailure)
    {
        Credential credential = EmailAuthProvider.GetCredential(email, password);

        user.LinkWithCredentialAsync(credential).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                Debug.Log("CreateUserWithEmailAndPasswordAsync was canceled.");
                return;
            }
            if (task.IsFaulted)
            {
                Debug.Log("CreateUserWithEmailAndPasswordAsync encountered an error: ");
                onFailure(task.Exception.InnerExceptions[0].Message);
                return;
            }
            if (task.IsCompleted)
            {
                user = task.Result;
                onSuccess();
                Debug.LogFormat("Firebase user linked successfully: {0} ({1})",
                    user.DisplayName, user.UserId);
            }
        });
    }

    //Facebook login with firebase
    public void ConnectToFacebook(bool fallbackInSignIn, Action<bool> onSuccess, Action<string> onFailure)
    {
        var perms = new List<string>() {
            "public_profile",
            "email",
            "user_friends",
        };
        FB.LogInWithReadPermissions(perms, (ILoginResult result) =>
        {
            // Checks FB.IsLoggedIn rather than fields of result, so any outcome that leaves a
            // current access token counts as success.
            if (FB.IsLoggedIn)
            {
                LinkToFacebook(fallbackInSignIn, onSuccess, onFailure);
            }
            else
            {
                onFailure("[authentication][ConnectToFacebook] Cannot connect to facebook");
            }
        });
    }

    //Anonymous login on firebase
    public void AnonymousSignIn(Action onSuccess, Action<string> onFailure)
    {
        // On cancel only logs and neither callback runs; on success user becomes the new anonymous
        // account before onSuccess.
        auth.SignInAnonymouslyAsync().ContinueWith(task => {
            if (task.IsCanceled)
            {
                Debug.Log("[authentication][AnonymousSignIn]CreateUserWithEmailAndPasswordAsync was canceled.");
                return;
            }
            if (task.IsFaulted)
            {
                Debug.Log("[authentication][AnonymousSignIn]CreateUserWithEmailAndPasswordAsync encountered an error: ");
                onFailure(task.Exception.InnerExceptions[0].Message);
                return;
            }
            if (task.IsCompleted)
            {
                user = task.Result;
                onSuccess();
                // Firebase user has been created.
                Debug.LogFormat("[authentication][AnonymousSignIn] Firebase user created successfully: {0} ({1})",
                user.DisplayName, user.UserId);
            }
        });
    }

    //Player signs out
    public void SignOut(Action OnFinished, Action<string> OnError)
    {
        try
        {
            // Signs out of Firebase first; the StateChanged event then clears user and signedIn
            // through AuthStateChanged. An exception from either sign-out goes to OnError instead
            // of OnFinished.
            auth.SignOut();
            if (FB.IsInitialized && FB.IsLoggedIn)
                FB.LogOut();
            OnFinished();
        }
        catch (Exception e)
        {
            OnError("An error occurred: " + e.ToString());
        }
    }

    //Link player account to his FB account in firebase
    private void LinkToFacebook(bool fallbackInSignIn, Action<bool> onSuccess, Action<string> onFailure)
    {
        // Uses the token left by the Facebook login that ConnectToFacebook just finished, and
        // needs a cached user to link to.
        credential = FacebookAuthProvider.GetCredential(AccessToken.CurrentAccessToken.TokenString);

        user.LinkWithCredentialAsync(credential).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                onFailure("Facebook link canceled");
                return;
            }
            if (task.IsFaulted)
            {
                // With fallbackInSignIn, a failed link becomes a plain sign-in with the same
                // credential, replacing the current account, and onSuccess then receives false
                // instead of true.
                if (fallbackInSignIn)
                {
                    FacebookSignInToFirebase(onSuccess, onFailure);
                }
                else
                {
                    onFailure(task.Exception.InnerExceptions[0].Message);
                }
                return;
            }
            if (task.IsCompleted)
            {
                user = task.Result;
                onSuccess(true);
            }
        });
    }

    private void FacebookSignInToFirebase(Action<bool> onSuccess, Action<string> onFailure)
    {
        // Reads the credential field set by LinkToFacebook, so this must run after that method.
        auth.SignInWithCredentialAsync(credential).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                onFailure("[authentication][FacebookSignInToFirebase]Facebook sign in canceled");
                return;
            }
            if (task.IsFaulted)
            {
                onFailure(task.Exception.InnerExceptions[0].Message);
                return;
            }
            if (task.IsCompleted)
            {
                user = task.Result;
                onSuccess(false);
            }
        });
    }

    private void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        // Syncs signedIn and the cached user with CurrentUser; runs once from Start and then on
        // every StateChanged event.
        Debug.Log("[authentication][AuthStateChanged] AuthStateChanged event: " + Facebook.Unity.Utilities.ToStringNullOk(eventArgs));

        if (auth != null)
        {
            signedIn = auth.CurrentUser != null;
            // Reference comparison: a sign-in that already stored task.Result in user skips this
            // block; signedIn is still set above.
            if (auth.CurrentUser != user)
            {
                // Inside this branch CurrentUser differs from user, so this equals CurrentUser !=
                // null; after SignOut, CurrentUser is null while user still holds the old account,
                // giving false and the sign-out log below.
                signedIn = auth.CurrentUser != null && user != auth.CurrentUser;
                if (!signedIn && user != null)
                {
                    Debug.Log("[authentication][AuthStateChanged] Signed out " + user.UserId);
                }
                Debug.Log("[authentication][AuthStateChanged] is signed in: " + signedIn);
                user = auth.CurrentUser;
            }
        }
        else
        {
            if (auth == null)
                Debug.Log("[authentication][AuthStateChanged] AuthStateChanged -> auth is null");
            if (user == null)
                Debug.Log("[authentication][AuthStateChanged] AuthStateChanged -> user is null");
            // Reached only while auth is unassigned, such as after a failed dependency check, and
            // signedIn is forced to false.
            signedIn = false;
        }
    }
}
