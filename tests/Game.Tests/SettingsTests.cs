/*
 * Drives the running game through Session commands and checks two things: that option-page
 * controls save to PlayerPrefs and reach the sound engine, and that background checks raise
 * popups. Each test first signs up an account so later steps act on a signed-in user. The log
 * returned by Session.Run is searched for sound calls and analytics events, while PlayerPrefs,
 * Application and the database are read directly.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void OptionsSetSoundVolumesBatterySaverAndTheFacebookButton()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        Session.Run("call UIRoot/MainMenu/ProfileBar ProfileBar.OnSettingsPressed", "wait 1");

        // Muting writes Sound 0 and pushes Volume 0. Setting the slider to 40 and then firing the
        // change handler stores SFX 40 and pushes VolumeSFX 40, so the handler call is what the
        // save depends on.
        string log = Session.Run("call UIRoot/OptionPage UIOptionsPage.OnSoundOffToggle",
            "call UIRoot/OptionPage/soundVolume Slider.set_value 40", "call UIRoot/OptionPage UIOptionsPage.OnSoundVolumeValueChanged");
        Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
        Assert.Equal(40f, PlayerPrefs.GetFloat("SFX"));
        Assert.Contains("AkSoundEngine.SetRTPCValue Volume 0", log);
        Assert.Contains("AkSoundEngine.SetRTPCValue VolumeSFX 40", log);

        // A swipe of 60 turns battery saver on and one of -60 turns it off, so the swipe direction
        // picks the state.
        Session.Run("swipe UIRoot/OptionPage/BatterySaverSwipe 60", "wait 0.5");
        Assert.Equal(1, PlayerPrefs.GetInt("BatterySave"));
        // A tap, where the finger does not move, changes nothing.
        Session.Run("swipe UIRoot/OptionPage/BatterySaverSwipe 0", "wait 0.5");
        Assert.Equal(1, PlayerPrefs.GetInt("BatterySave"));
        Session.Run("swipe UIRoot/OptionPage/BatterySaverSwipe -60", "wait 0.5");
        Assert.Equal(0, PlayerPrefs.GetInt("BatterySave"));

        // A drag with positive x gives 60 fps and clears BatterySave, and a negative one gives 30
        // fps and sets it, so the graphics control and the battery swipe share one key.
        Session.Run("call UIRoot/OptionPage/GraphicSettingsSwipe GraphicSettingsSwipe.OnDrag 5,0", "wait 0.5");
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0, PlayerPrefs.GetInt("BatterySave"));
        Session.Run("call UIRoot/OptionPage/GraphicSettingsSwipe GraphicSettingsSwipe.OnDrag -5,0", "wait 0.5");
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(1, PlayerPrefs.GetInt("BatterySave"));

        Assert.True(Session.Shown("UIRoot/OptionPage/facebookButton"));
        // The flag is written to the database and the page is left and reopened, so the option
        // page is shown again after the flag changes and then hides the button.
        Session.Run("db usersPrivate/" + Auth.Instance.UserId + "/facebookConnected true", "call PageManager PageManager.ShowPage MainMenu", "wait 1",
            "call PageManager PageManager.ShowPage OptionPage", "wait 1");
        Assert.False(Session.Shown("UIRoot/OptionPage/facebookButton"));
    }

    [Fact]
    public void BackgroundChecksShowTheConnectionAndBluetoothPopups()
    {
        // The extra arguments give the session a starting location of 45.0,9.0, which the later
        // move to 45.001,9.001 replaces.
        Session.SignedUp("ann@x.io", "secret12", "ann", "--location", "45.0,9.0");
        Assert.True(GlobalGameManager.goodConnection);

        // A move offline: the location write fails and is tried again a second later, until online.
        // The ping's read waits for the internet: it times out.
        string log = Session.Run("internet off", "location 45.001,9.001", "wait 11");
        Assert.Equal("ConnectionCheck", Session.Text("PopupManager/messageBox/title"));
        Assert.Contains("Analytics event badconnection {event: bad connection", log);
        // After reconnecting, the popup closes, goodConnection is true again, and the retried
        // location write is stored with latitude 45.001 to three decimals.
        Session.Run("internet on", "wait 6");
        Assert.False(Session.Shown("PopupManager/messageBox"));
        Assert.True(GlobalGameManager.goodConnection);
        Assert.Equal(45.001, (double)Session.Database()["usersPrivate"][Auth.Instance.UserId]["lastLocation"]["latitude"], 3);

        // Turning bluetooth off raises its own popup, and invoking its IGNORE button dismisses it.
        Session.Run("bluetooth off", "wait 1");
        Assert.Equal("BLUETOOTH ISSUE", Session.Text("PopupManager/messageBox/title"));
        Assert.Equal("IGNORE", Session.Text("PopupManager/messageBox/buttonContainer/ButtonPrefab(Clone)"));
        Session.Run("call PopupManager/messageBox/buttonContainer/ButtonPrefab(Clone) Button.onClick.Invoke", "wait 1");
        Assert.False(Session.Shown("PopupManager/messageBox"));
    }
}
