/*
 * Drives the app end to end through its account flows: first start with its disclaimers and
 * anonymous sign-in, email sign-up and linking, username checks, sign-in and sign-out, Facebook
 * linking, password and email changes, and the profile bar's level. Each test starts or signs up a
 * session through Session, runs scripted commands ("call", "type", "wait", "db") and then checks
 * the page shown, the Auth state, PlayerPrefs and the user's records in the database. User and
 * AuthUser read that stored state back for the signed-in user. The "wait" steps give the app's
 * asynchronous callbacks time to land, so the asserts that follow depend on them.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Given as --location so the app has a position; the first test checks that the location
    /// service is Running once the GPS disclaimer is accepted.
    /// </summary>
    const string Location = "45.0,9.0";

    /// <summary>
    /// Reads the current user's entry under the named top-level tree of a fresh database snapshot,
    /// keyed by Auth.Instance.UserId at call time, so after a sign-out or re-link it follows
    /// whichever uid is then signed in.
    /// </summary>
    static JToken User(string tree)
    {
        return Session.Database()[tree][Auth.Instance.UserId];
    }

    static JToken AuthUser(string uid)
    {
        // Re-reads the stored auth file on every call, so a password the app has just changed
        // shows up in the next lookup.
        JObject store = JObject.Parse(File.ReadAllText(Path.Combine(Session.Data, "firebase-auth.json")));
        foreach (JToken user in store["users"])
        {
            // The explicit string cast yields null for an entry without "uid", which never equals
            // a real uid.
            if ((string)user["uid"] == uid)
                return user;
        }
        // Callers index the result directly, so an unknown uid ends the test with a
        // NullReferenceException rather than a failed assert.
        return null;
    }

    [Fact]
    public void FirstStartAcceptsTheDisclaimersSignsInAnonymouslyAndRoutesToTheSignUpPage()
    {
        // A first start shows the location disclaimer before anything else.
        Session.StartInMain(null, "--location", Location);
        Assert.True(Session.Shown("PopupManager/DisclaimerLocation"));

        // Accepting it stores the flag as 1, logs the fine-location permission request, starts the
        // location service and moves on to the second disclaimer.
        string log = Session.Run("call GlobalGameManager GlobalGameManager.HidedisclaimerGPS");
        Assert.Equal(1, PlayerPrefs.GetInt("GpsDisclaimerAccept"));
        Assert.Contains("Android permission asked: android.permission.ACCESS_FINE_LOCATION", log);
        Assert.True(Session.Shown("PopupManager/DisclaimerReckless"));
        Assert.Equal(LocationServiceStatus.Running, Input.location.status);

        // The 8-second wait covers the anonymous sign-in and the creation of both the public
        // record, marked online, and the private record.
        Session.Run("call GlobalGameManager GlobalGameManager.HideDisclaimerReckless", "wait 8");
        Assert.True(Auth.Instance.IsAnonymous);
        Assert.True((bool)User("usersPublic")["online"]);
        Assert.NotNull(User("usersPrivate"));
        Assert.True(Session.Shown("UIRoot/TacticalUserWarning"));

        // Continuing past the warning leads to the sign-up page, where an anonymous user is meant
        // to create an account.
        Session.Run("call UIRoot/TacticalUserWarning TacticalNoteUI.OnContinuePressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/SignUpPage"));
    }

    [Fact]
    public void EmailSignUpNeedsTheTermsThenLinksTheAnonymousAccount()
    {
        Session.StartInMain(null, "--location", Location);
        Session.Run("call GlobalGameManager GlobalGameManager.HidedisclaimerGPS", "wait 8",
            "call UIRoot/TacticalUserWarning TacticalNoteUI.OnContinuePressed", "wait 1");
        // Kept to prove that sign-up links the anonymous account instead of creating a new uid.
        string uid = Auth.Instance.UserId;
        // The first press is made with the terms toggle off, so it must be refused with a Warning
        // popup and leave the user anonymous.
        Session.Run("type UIRoot/SignUpPage/emailInput ann@x.io", "type UIRoot/SignUpPage/passwordInput secret12",
            "call UIRoot/SignUpPage UISignUpPage.OnSignUpButtonPressed");
        Assert.Equal("Warning", Session.Text("PopupManager/messageBox/title"));
        Assert.True(Auth.Instance.IsAnonymous);

        // With the toggle on, the same press links the account: the uid is unchanged, the email
        // lands in the private record and a verification mail is logged.
        string log = Session.Run("call UIRoot/SignUpPage/coppa Toggle.set_isOn True",
            "call UIRoot/SignUpPage UISignUpPage.OnSignUpButtonPressed", "wait 1");
        Assert.False(Auth.Instance.IsAnonymous);
        Assert.Equal(uid, Auth.Instance.UserId);
        Assert.Equal("ann@x.io", (string)User("usersPrivate")["email"]);
        Assert.Contains("Firebase Auth: verification mail sent to ann@x.io", log);
        Assert.True(Session.Shown("UIRoot/UsernamePage"));
    }

    [Fact]
    public void UsernameIsCheckedAgainstBothListsBeforeItIsRegistered()
    {
        // Seeds one name in each place the check reads: a public profile's username, a key under
        // tacticalUsernames, and a key under usernames that belongs to the current user.
        Session.SignedUp("ann@x.io", "secret12", "ann");
        Session.Run("call PageManager PageManager.ShowPage UsernamePage", "wait 1",
            "db usersPublic/someone/username \"bob\"", "db tacticalUsernames/carl \"someone\"", "db usernames/ann2 \"" + Auth.Instance.UserId + "\"");

        // Both seeded names must be refused twice: by the live check with one message and by the
        // submit with another.
        foreach (string taken in new[] { "bob", "carl" })
        {
            Session.Run("type UIRoot/UsernamePage/UsernameInput " + taken, "call UIRoot/UsernamePage UIUsernameRegistrationPage.UsernameCheck", "wait 0.5");
            Assert.Equal("Username already taken", Session.Text("UIRoot/UsernamePage/MessageField"));
            Session.Run("call UIRoot/UsernamePage UIUsernameRegistrationPage.UserNameSubmit", "wait 0.5");
            Assert.Equal("Username not available or invalid", Session.Text("UIRoot/UsernamePage/MessageField"));
        }

        // A name reserved under the current user's own uid counts as available, so the submit goes
        // through and updates both the database and the in-memory player data.
        Session.Run("type UIRoot/UsernamePage/UsernameInput ann2", "call UIRoot/UsernamePage UIUsernameRegistrationPage.UsernameCheck", "wait 0.5");
        Assert.Equal("Username available", Session.Text("UIRoot/UsernamePage/MessageField"));
        Session.Run("call UIRoot/UsernamePage UIUsernameRegistrationPage.UserNameSubmit", "wait 1");
        Assert.Equal("ann2", (string)User("usersPublic")["username"]);
        Assert.Equal("ann2", GlobalGameManager.player.playerData.username);
        Assert.True(Session.Shown("UIRoot/MainMenu"));
    }

    [Fact]
    public void EmailSignInFailsOnAWrongPasswordAndASecondStartGoesStraightToTheMainMenu()
    {
        // Signs out through settings and the confirmation popup, which starts a new anonymous
        // session, then tries a wrong password on the login page.
        Session.SignedUp("ann@x.io", "secret12", "ann", "--location", Location);
        string uid = Auth.Instance.UserId;
        Session.Run("call UIRoot/MainMenu/ProfileBar ProfileBar.OnSettingsPressed", "wait 1", "call UIRoot/OptionPage UIOptionsPage.OnSignOutPressed",
            "call PopupManager/messageBox/buttonContainer/ButtonPrefab(Clone) Button.onClick.Invoke", "wait 2",
            "call UIRoot/SignUpPage UISignUpPage.OnLoginPressed", "wait 1",
            "type UIRoot/LoginPage/emailInput ann@x.io", "type UIRoot/LoginPage/passwordInput wrong",
            "call UIRoot/LoginPage UILoginPage.OnLoginButtonPressed", "wait 1");
        Assert.Equal("The password is invalid or the user does not have a password.", Session.Text("UIRoot/LoginPage/errorText"));
        // A failed sign-in keeps the anonymous session from the sign-out.
        Assert.True(Auth.Instance.IsAnonymous);

        // The right password brings back the uid captured before the sign-out.
        Session.Run("type UIRoot/LoginPage/passwordInput secret12", "call UIRoot/LoginPage UILoginPage.OnLoginButtonPressed", "wait 1");
        Assert.Equal(uid, Auth.Instance.UserId);
        Assert.True(Session.Shown("UIRoot/MainMenu"));

        // Restart keeps the stored state; the 25-second wait covers startup, which for a signed-in
        // user ends on the main menu with the stored username.
        Session.Restart("--location", Location);
        Session.Run("wait 25");
        Assert.True(Session.Shown("UIRoot/MainMenu"));
        Assert.Equal("ann", Session.Text("UIRoot/MainMenu/ProfileBar/Username"));
    }

    [Fact]
    public void FacebookLinksTheAccountOnlyWithTheDevicesFacebookAccount()
    {
        // The --facebook option supplies the device's Facebook account; the logs of every run are
        // concatenated so the later Contains check sees them all.
        string log = Session.SignedUp("ann@x.io", "secret12", "ann", "--facebook", "10,Ann,ann@fb.io");
        log += Session.Run("call UIRoot/MainMenu/ProfileBar ProfileBar.OnSettingsPressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/OptionPage/facebookButton"));

        // Connecting loads the Facebook data, marks the private record as connected and hides the
        // connect button.
        log += Session.Run("call UIRoot/OptionPage UIOptionsPage.OnFacebookConnectPressed", "wait 2");
        Assert.Contains("[Player] Facebook data loaded: Ann", log);
        Assert.True((bool)User("usersPrivate")["facebookConnected"]);
        Assert.False(Session.Shown("UIRoot/OptionPage/facebookButton"));

        // The Facebook login outlives the app: started again, the profile shows the friends.
        Session.Restart("--location", Location);
        Session.Run("wait 25", "call UIRoot/MainMenu/ProfileBar ProfileBar.OnProfilePressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/ProfilePage/playerStatsManager/friendsPanel"));
        // Goes back to the main menu, then signs out and restarts: the SDK initialises again but
        // is no longer logged in.
        Session.Run("call PageManager PageManager.ShowPage MainMenu", "wait 1", "call UIRoot/MainMenu/ProfileBar ProfileBar.OnSettingsPressed", "wait 1", "call UIRoot/OptionPage UIOptionsPage.OnSignOutPressed",
            "call PopupManager/messageBox/buttonContainer/ButtonPrefab(Clone) Button.onClick.Invoke", "wait 2");
        Session.Restart("--location", Location);
        Session.Run("wait 25");
        Assert.True(Facebook.Unity.FB.IsInitialized);
        Assert.False(Facebook.Unity.FB.IsLoggedIn);

        // Started without the --facebook option, a Facebook login fails with the app's error text
        // and the session stays anonymous.
        Session.StartInMain();
        Session.Run("wait 8", "call PageManager PageManager.ShowPage LoginPage", "wait 1",
            "call UIRoot/LoginPage UILoginPage.OnFacebookLoginButtonPressed", "wait 1");
        Assert.Equal("[authentication][ConnectToFacebook] Cannot connect to facebook", Session.Text("UIRoot/LoginPage/errorText"));
        Assert.True(Auth.Instance.IsAnonymous);
    }

    [Fact]
    public void PasswordResetMailAndChangesOfPasswordAndEmail()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann", "--location", Location);
        string uid = Auth.Instance.UserId;
        // An address with no account sends no reset mail and keeps the request page open; the
        // known address logs the mail and moves to the login page.
        string log = Session.Run("call PageManager PageManager.ShowPage ResetPasswordRequestPage", "wait 1",
            "type UIRoot/ResetPasswordRequestPage/email nobody@x.io", "call UIRoot/ResetPasswordRequestPage UIResetPasswordProcedure.OnSendResetLinkPressed", "wait 1");
        Assert.DoesNotContain("reset mail sent", log);
        Assert.True(Session.Shown("UIRoot/ResetPasswordRequestPage"));
        log = Session.Run("type UIRoot/ResetPasswordRequestPage/email ann@x.io", "call UIRoot/ResetPasswordRequestPage UIResetPasswordProcedure.OnSendResetLinkPressed", "wait 1");
        Assert.Contains("Firebase Auth: password reset mail sent to ann@x.io", log);
        Assert.True(Session.Shown("UIRoot/LoginPage"));

        // The confirmation differs by one character, so the stored password must stay unchanged;
        // once it matches, the new one is stored.
        Session.Run("call PageManager PageManager.ShowPage ResetPasswordPage", "wait 1",
            "type UIRoot/ResetPasswordPage/newPassword abc123", "type UIRoot/ResetPasswordPage/newPasswordConfirmation abc124",
            "call UIRoot/ResetPasswordPage UIResetPassword.OnResetPasswordPressed", "wait 0.5");
        Assert.Equal("secret12", (string)AuthUser(uid)["password"]);
        Session.Run("type UIRoot/ResetPasswordPage/newPasswordConfirmation abc123", "call UIRoot/ResetPasswordPage UIResetPassword.OnResetPasswordPressed", "wait 0.5");
        Assert.Equal("abc123", (string)AuthUser(uid)["password"]);

        // The field named newPassword on this page takes the new email address; a value without
        // "@" is rejected with the auth error shown in the popup.
        Session.Run("call PageManager PageManager.ShowPage ChangeMailPage", "wait 1",
            "type UIRoot/ChangeMailPage/newPassword ann.y.io", "call UIRoot/ChangeMailPage UIChangeMail.OnChangeMailPressed", "wait 1");
        Assert.Equal("The email address is badly formatted.", Session.Text("PopupManager/messageBox/text"));
        // A valid address updates both the Auth user and the private record.
        Session.Run("type UIRoot/ChangeMailPage/newPassword ann@y.io", "call UIRoot/ChangeMailPage UIChangeMail.OnChangeMailPressed", "wait 1");
        Assert.Equal("ann@y.io", Auth.Instance.Mail);
        Assert.Equal("ann@y.io", (string)User("usersPrivate")["email"]);
    }

    [Fact]
    public void SignOutAsksThenStartsANewAnonymousSessionOnTheSignUpPage()
    {
        // Sign-out must first ask, in a popup titled SIGN OUT, before anything changes.
        Session.SignedUp("ann@x.io", "secret12", "ann", "--location", Location);
        string uid = Auth.Instance.UserId;
        Session.Run("call UIRoot/MainMenu/ProfileBar ProfileBar.OnSettingsPressed", "wait 1", "call UIRoot/OptionPage UIOptionsPage.OnSignOutPressed");
        Assert.Equal("SIGN OUT", Session.Text("PopupManager/messageBox/title"));

        // Confirming starts a new anonymous uid, deletes the stored GPS disclaimer flag and
        // returns to the sign-up page.
        Session.Run("call PopupManager/messageBox/buttonContainer/ButtonPrefab(Clone) Button.onClick.Invoke", "wait 2");
        Assert.True(Auth.Instance.IsAnonymous);
        Assert.NotEqual(uid, Auth.Instance.UserId);
        Assert.False(PlayerPrefs.HasKey("GpsDisclaimerAccept"));
        Assert.True(Session.Shown("UIRoot/SignUpPage"));
    }

    [Fact]
    public void ProfileBarShowsTheLevelOfTheUsersXpAndTheProfileEditSavesTheName()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        // The experience is seeded in the database and the app is restarted, so the profile bar
        // reads 250 XP at startup and shows level 2.
        Session.Run("db usersPublic/" + Auth.Instance.UserId + "/experience 250");
        Session.Restart();
        Session.Run("wait 25");
        Assert.Equal("ann", Session.Text("UIRoot/MainMenu/ProfileBar/Username"));
        Assert.Equal("2", Session.Text("UIRoot/MainMenu/ProfileBar/Level"));
        Assert.StartsWith("XP 250 //", Session.Text("UIRoot/MainMenu/ProfileBar/Exp"));

        Session.Run("call PageManager PageManager.ShowPage ProfileSettingsPage", "wait 1");
        // The settings page fills its email field from the signed-in account.
        Assert.Equal("ann@x.io", GameObject.Find("UIRoot/ProfileSettingsPage/emailInput").GetComponent<UnityEngine.UI.InputField>().text);
        // The name is reserved under another uid in usernames, so saving must leave the stored
        // username as it was.
        Session.Run("db usernames/bob \"someone\"", "type UIRoot/ProfileSettingsPage/nicknameInput bob",
            "call UIRoot/ProfileSettingsPage ProfileUpdateManager.UsernameCheck", "wait 0.5",
            "call UIRoot/ProfileSettingsPage ProfileUpdateManager.OnSaveButtonPressed", "wait 1");
        Assert.Equal("ann", (string)User("usersPublic")["username"]);
        // A free name is saved both in the public record and as the Auth display name.
        Session.Run("type UIRoot/ProfileSettingsPage/nicknameInput annie",
            "call UIRoot/ProfileSettingsPage ProfileUpdateManager.UsernameCheck", "wait 0.5",
            "call UIRoot/ProfileSettingsPage ProfileUpdateManager.OnSaveButtonPressed", "wait 1");
        Assert.Equal("annie", (string)User("usersPublic")["username"]);
        Assert.Equal("annie", Auth.Instance.DisplayName);
    }

    [Fact]
    public void ProfileBarLevelStartsAtEachThresholdOfTheXpTableUpToTen()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        // Each pair is XP and the level expected: 199 gives 1 and 200 gives 2, while 19999, 20000
        // and 50000 all give the cap of 10.
        foreach (int[] xpLevel in new[] { new[] { 199, 1 }, new[] { 200, 2 }, new[] { 19999, 10 }, new[] { 20000, 10 }, new[] { 50000, 10 } })
        {
            Session.Run("call UIRoot/MainMenu/ProfileBar ProfileBar.setPlayerLevel " + xpLevel[0]);
            Assert.Equal(xpLevel[1].ToString(), Session.Text("UIRoot/MainMenu/ProfileBar/Level"));
        }
        // Past the top level, the part after "//" shows dashes instead of a number.
        Assert.Equal("XP 50000 // <color=#888888>-----</color>", Session.Text("UIRoot/MainMenu/ProfileBar/Exp"));

        // At 250 XP that grey part reads 300.
        Session.Run("call UIRoot/MainMenu/ProfileBar ProfileBar.setPlayerLevel 250");
        Assert.Equal("XP 250 // <color=#888888>300</color>", Session.Text("UIRoot/MainMenu/ProfileBar/Exp"));
    }
}
