/*
 * Drives the menu and main scenes through MapSession and Session. These start the game with saved
 * preferences and command-line options, run text commands such as wait, call, key, internet and
 * scene, and report which UI paths are shown. Each test starts a fresh run and creates the account
 * it needs with SignUp. It then logs in by email, by Facebook or with the saved login, and checks
 * the scene reached, the visible panels and the PlayerPrefs keys that the login keeps or removes.
 */
using System.IO;
using DrasaNia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MapStartTests
{
    /// <summary>
    /// Preferences in the JSON form that MapSession.Start takes: a strings map holding the saved
    /// email and password keys, which the tests later expect to be read back or removed.
    /// </summary>
    const string SavedLogin = "{\"strings\":{\"drasania.email\":\"ann@x.io\",\"drasania.password\":\"secret12\"}}";

    [Fact]
    public void MenuShowsItsOptionsAndTheLoginPanelWipesTheSavedLogin()
    {
        MapSession.Start(SavedLogin);
        Assert.True(Session.Shown("UIRoot/MainMenu/video"));
        Assert.True(Session.Shown("UIRoot/MainMenu/menuOptions"));
        // The login options stay hidden until the login panel is opened.
        Assert.False(Session.Shown("UIRoot/MainMenu/menuOptions/loginMenuOptions"));

        // Opening the login panel, even with empty fields, must hide the menu options and delete
        // the saved email key.
        MapSession.LogIn("", "");
        Assert.False(Session.Shown("UIRoot/MainMenu/menuOptions"));
        Assert.True(Session.Shown("UIRoot/MainMenu/loginPanel"));
        Assert.False(PlayerPrefs.HasKey("drasania.email"));
    }

    [Fact]
    public void MenuEmailLoginRefusesBadInputAndWrongPasswordsThenLoadsMain()
    {
        MapSession.Start();
        MapSession.SignUp("ann@x.io", "secret12", "ann");

        // Input checks come first: a bare name fails the email check and a three-character
        // password fails the length check, each reported in the message box label.
        MapSession.LogIn("ann", "secret12");
        Assert.Equal("Enter a valid email address", MapSession.Label("UIRoot/MainMenu/messageBox/label"));
        MapSession.LogIn("ann@x.io", "abc");
        Assert.Equal("Password must be at least 4 characters", MapSession.Label("UIRoot/MainMenu/messageBox/label"));

        // A well-formed but wrong password gets the server's JSON refusal into the output. The
        // password is not saved, and the menu scene stays after the same wait that loads Main on
        // success.
        string output = MapSession.LogIn("ann@x.io", "wrong12");
        Assert.Contains("{\"success\":false,\"error\":\"Wrong password\"}", output);
        Assert.StartsWith("Could not log you in.", MapSession.Label("UIRoot/MainMenu/messageBox/label"));
        Assert.False(PlayerPrefs.HasKey("drasania.password"));
        Session.Run("wait 1.5");
        Assert.Equal("Menu", Session.Run("scene").Trim());

        // Only a successful login stores the password in PlayerPrefs.
        MapSession.LogIn("ann@x.io", "secret12");
        Assert.Equal("secret12", PlayerPrefs.GetString("drasania.password"));
        Session.Run("wait 1.5");
        Assert.Equal("Main", Session.Run("scene").Trim());
    }

    [Fact]
    public void MenuFacebookLoginLoadsMainOnlyForTheDevicesAccount()
    {
        // Null means no saved prefs. The --facebook option gives the device an account whose email
        // matches the one SignUp registers next, so LoginViaFacebook finds that user.
        MapSession.Start(null, "--location", MapSession.Location, "--facebook", "77,Bob,bob@x.io");
        MapSession.SignUp("bob@x.io", "secret12", "bob", "evolved");
        Session.Run("call UIRoot/MainMenu MainMenuManager.ShowLoginPanel", "call UIRoot/MainMenu MainMenuManager.LoginViaFacebook", "wait 0.5");
        Assert.Equal(1, PlayerPrefs.GetInt("drasania.facebook_login"));
        Session.Run("wait 1.5");
        Assert.Equal("Main", Session.Run("scene").Trim());

        // A fresh start without --facebook has no device account, so the same calls leave the game
        // in Menu and remove the facebook_login flag.
        MapSession.Start();
        Session.Run("call UIRoot/MainMenu MainMenuManager.ShowLoginPanel", "call UIRoot/MainMenu MainMenuManager.LoginViaFacebook", "wait 2");
        Assert.Equal("Menu", Session.Run("scene").Trim());
        Assert.False(PlayerPrefs.HasKey("drasania.facebook_login"));
    }

    [Fact]
    public void MainLogsTheSavedPlayerInAndFillsThePlayersData()
    {
        MapSession.Start(SavedLogin);
        MapSession.SignUp("ann@x.io", "secret12", "ann");
        // Seven seconds cover the automatic login with the saved prefs and the data loads that the
        // assertions below read.
        string output = Session.Run("wait 7");

        Assert.Equal("Main", Session.Run("scene").Trim());
        Assert.Contains("api/user/chatChannels?lat=46.07&lon=11.12", output);
        Assert.Equal("CITY_N46E11", MapSession.GameManager.City);
        Assert.Equal("ann", MapSession.GameManager.PlayerData.nickName);
        Assert.Equal(Faction.Human, MapSession.GameManager.PlayerData.Faction);
        Assert.Equal(GameMode.Game, MapSession.GameManager.GameMode);
        Assert.Equal(46.07f, MapSession.GameManager.MapNav.userLat, 3);
    }

    [Fact]
    public void MainShowsTheFactionChoiceWhenTheSavedLoginFails()
    {
        MapSession.Start(SavedLogin);
        // This account's password differs from the saved one, so the automatic login fails.
        MapSession.SignUp("ann@x.io", "other12", "ann");
        Session.Run("wait 7");

        Assert.True(Session.Shown("UIRoot/GUI/factionSelection"));
        Assert.False(PlayerPrefs.HasKey("drasania.email"));
    }

    [Fact]
    public void EscapeQuitsResetWipesThePreferencesAndALostServerReturnsToTheMenu()
    {
        MapSession.Start(SavedLogin);
        MapSession.SignUp("ann@x.io", "secret12", "ann");
        // CompleteReset after the first automatic login must keep the Main scene, clear the saved
        // email and show the faction choice again.
        Session.Run("wait 7", "call Managers/gameManager GameManager.CompleteReset", "wait 7");
        Assert.Equal("Main", Session.Run("scene").Trim());
        Assert.False(PlayerPrefs.HasKey("drasania.email"));
        Assert.True(Session.Shown("UIRoot/GUI/factionSelection"));

        Session.Run("key Escape");
        Assert.True(Application.quitRequested);

        // With the internet off, AutoLogin fails with a connection message, and its OK button
        // returns the game to Menu.
        Session.Run("internet off", "call Managers/gameManager GameManager.AutoLogin", "wait 0.5");
        Assert.StartsWith("Could not connect to the server.", MapSession.Label("UIRoot/GUI/messageBox/label"));
        Session.Run("call UIRoot/GUI/messageBox MessageBox.OnOK", "wait 0.1");
        Assert.Equal("Menu", Session.Run("scene").Trim());
    }
}
