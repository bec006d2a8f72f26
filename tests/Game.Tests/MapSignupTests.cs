/*
 * Covers a new player's first start: the tutorial from faction choice through its faked steps and
 * closing video, sign-up by form and with Facebook, and the intro video. TutorialWorld starts a
 * session without a saved login and writes map-server.json with two stocked areas, owned by a
 * human and an evolved player, plus a cafe and a bank at the tutorial's areas. It then waits for
 * the game to reach the faction choice. Its other helpers choose a faction, close the tutorial to
 * reach sign-up, and fill in the sign-up form. The tests move the tutorial on with its Next
 * button, map taps and popup buttons. They check the step reached, the HUD values, the requests
 * that must not be sent and the server's saved state.
 */
using System.Linq;
using DrasaNia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A new player's first start of the map game on a world prepared at the tutorial's place: a cafe
/// in the tutorial's POI area, a bank in its bank area, a human and an evolved player's stocked
/// areas beside the player's; the start waits past the menu video and the intro video.
/// </summary>
static class TutorialWorld
{
    /// <summary>
    /// These are command strings for Session.Run: the tutorial's Next button, the bottom-right and
    /// bottom-left popup buttons, and a click on the cafe icon.
    /// </summary>
    public const string Next = "call Managers/tutorialManager/tutorialPanel/buttonNext TutorialButton.OnClick";
    public const string Right = "call UIRoot/GUI/popupMenu/BottomRightAnchor/popupButtonsPrefabRight(Clone) PopupButton.OnClick";
    public const string Harvest = "call UIRoot/GUI/popupMenu/BottomLeftAnchor/popupButtonsPrefabLeft(Clone) PopupButton.OnClick";
    public const string Cafe = "call Managers/game/mapIconRoot/PointOfInterestCafe(Clone) PointOfInterest.OnClick";
    /// <summary>The centres of the player's area and the evolved player's area beside it.</summary>
    public const string PlayerPlace = "46.07204,11.124687", EvolvedPlace = "46.07204,11.124";

    public static string Start(params string[] options)
    {
        // Extra options follow the location, and no prefs are passed, so the start has no saved
        // login and shows the faction choice.
        string output = MapSession.Start(null, new[] { "--location", MapSession.Location }.Concat(options).ToArray());
        // Each area's _owner matches a prepared player's id, p-ev or p-hu, so the tutorial's
        // neighbouring areas show those owners' factions.
        JObject evolvedArea = JObject.FromObject(new { quadkeyId = TutorialManager.AnotherArea2, _owner = "p-ev", resources = new { coin = 18, energy = 9 }, slotsLeft = 1 });
        JObject humanArea = JObject.FromObject(new { quadkeyId = TutorialManager.AnotherArea1, _owner = "p-hu", resources = new { coin = 12, energy = 6 }, slotsLeft = 1 });
        JObject state = new JObject
        {
            ["players"] = new JArray(MapWorld.Player("p-hu", "hu", "human", 0, 0), MapWorld.Player("p-ev", "ev", "evolved", 0, 0)),
            ["sessions"] = new JObject(),
            ["areas"] = new JArray(evolvedArea, humanArea),
            ["pois"] = new JArray(MapWorld.Building("poi-cafe", TutorialManager.AreaWithPOI, 11.12606, 46.07204, 25, 7, 15),
                MapWorld.Building("poi-bank", TutorialManager.AreaWithBank, 11.12263, 46.07204, 46, 100, 0))
        };
        // The server state is written after the start and before the 12 second wait, in which the
        // game gets past the menu and intro videos.
        System.IO.File.WriteAllText(System.IO.Path.Combine(Session.Data, "map-server.json"), state.ToString());
        return output + Session.Run("wait 12");
    }

    /// <summary>The faction chosen, the tutorial started and its grid loaded.</summary>
    public static string Tutorial(string faction = "Human")
    {
        return Session.Run("call Managers/gameManager GameManager.ChooseFaction " + faction, "wait 3");
    }

    public static string Title()
    {
        return MapSession.Label("Managers/tutorialManager/tutorialPanel/titleLabel");
    }

    /// <summary>The tutorial started and closed as its video's end closes it: the sign-up panel opens.</summary>
    public static string SignupShown()
    {
        // CloseTutorial is called directly, as the end of its video would, and the one-second wait
        // lets the sign-up panel open.
        return Tutorial() + Session.Call(() => Managers.TutorialManager.CloseTutorial()) + Session.Run("wait 1");
    }

    public static string Submit(string nickname, string email, string password)
    {
        return Session.Run("type UIRoot/GUI/signup/nicknameInput " + nickname, "type UIRoot/GUI/signup/emailInput " + email,
            "type UIRoot/GUI/signup/password1Input " + password, "call UIRoot/GUI/signup SignupPanel.SubmitData");
    }
}

public class MapSignupTests
{
    static TutorialManager Tutorial { get { return Managers.TutorialManager; } }

    [Fact]
    public void AFailedLoginShowsTheFactionChoiceAndAFactionStartsTheTutorialAtItsPlace()
    {
        TutorialWorld.Start();
        Assert.True(Session.Shown("UIRoot/GUI/factionSelection"));

        string output = TutorialWorld.Tutorial();
        Assert.False(Session.Shown("UIRoot/GUI/factionSelection"));
        Assert.Equal(GameMode.Tutorial, MapSession.GameManager.GameMode);
        Assert.Equal(Faction.Human, MapSession.GameManager.PlayerData.Faction);
        // The tutorial places the player at latitude 46.07216 to 4 digits, not at the centre given
        // by PlayerPlace.
        Assert.Equal(46.07216f, MapSession.GameManager.MapNav.userLat, 4);
        Assert.Contains("api/area/fetchGridByTerritory", output);
        Assert.NotNull(Managers.Game.GetArea(TutorialManager.PlayerArea));
        Assert.Equal(TutorialStep.Step1_1, Tutorial.CurrentStep);
        Assert.Equal("Navigation", TutorialWorld.Title());
    }

    [Fact]
    public void TheTutorialGoesThroughItsStepsFakingTheActionsThenPlaysItsVideoAndOpensTheSignUp()
    {
        TutorialWorld.Start();
        TutorialWorld.Tutorial();
        // Five Next presses reach Step4_1, and by then the evolved neighbour shows as Evolved.
        Session.Run(Enumerable.Repeat(TutorialWorld.Next, 5).ToArray());
        Assert.Equal(TutorialStep.Step4_1, Tutorial.CurrentStep);
        Assert.Equal(Faction.Evolved, Managers.Game.GetArea(TutorialManager.AnotherArea2).ownerFaction);

        // Tapping the player's area and pressing the right button is the claim action, and it
        // shows power 65. Harvesting the cafe then shows 30 coins, and a raid on the evolved area
        // leaves power at 35. None of the claim, harvest, raid or block requests are sent.
        string output = Session.Run("tap Managers/game/gridOverlay " + TutorialWorld.PlayerPlace, "wait 0.5", TutorialWorld.Right, "wait 0.5");
        Assert.Equal(TutorialStep.Step4_3, Tutorial.CurrentStep);
        Assert.Equal("65", MapSession.Label("UIRoot/GUI/hud/powerBar/valueLabel"));
        output += Session.Run(TutorialWorld.Next, TutorialWorld.Next, "wait 1", TutorialWorld.Cafe, "wait 0.5", TutorialWorld.Harvest, "wait 0.5");
        Assert.Equal(TutorialStep.Step5_3, Tutorial.CurrentStep);
        Assert.Equal("30", MapSession.Label("UIRoot/GUI/hud/coinsBar/valueLabel"));

        output += Session.Run(TutorialWorld.Next, TutorialWorld.Next, "wait 1", "tap Managers/game/gridOverlay " + TutorialWorld.PlayerPlace, "wait 0.5", TutorialWorld.Right, "wait 0.5");
        Assert.Equal("Good job! You blocked the raid.", MapSession.Label("Managers/tutorialManager/tutorialPanel/bodyLabel"));
        output += Session.Run(TutorialWorld.Next, "wait 1", "tap Managers/game/gridOverlay " + TutorialWorld.EvolvedPlace, "wait 0.5", TutorialWorld.Right, "wait 0.5");
        Assert.Equal(TutorialStep.Step8_3, Tutorial.CurrentStep);
        Assert.Equal("35", MapSession.Label("UIRoot/GUI/hud/powerBar/valueLabel"));
        Assert.DoesNotContain("area/claim", output);
        Assert.DoesNotContain("buildings/harvest", output);
        Assert.DoesNotContain("area/startRaid", output);
        Assert.DoesNotContain("area/blockRaid", output);

        // Three more Next presses play the tutorial video with the HUD hidden. After 6 seconds,
        // sign-up shows, the mode returns to Menus, the carried coins are 0, latitude is back near
        // 46.07, and the server still holds only the two prepared areas.
        Session.Run(TutorialWorld.Next, TutorialWorld.Next, TutorialWorld.Next);
        Assert.True(Session.Shown("UIRoot/GUI/videoManager/tutorialVideo"));
        Assert.False(Session.Shown("UIRoot/GUI/hud"));
        Session.Run("wait 6");
        Assert.True(Session.Shown("UIRoot/GUI/signup"));
        Assert.False(Session.Shown("UIRoot/GUI/videoManager/tutorialVideo"));
        Assert.Equal(GameMode.Menus, MapSession.GameManager.GameMode);
        Assert.Equal(0, MapSession.GameManager.PlayerData.carriedCoins);
        Assert.Equal(46.07f, MapSession.GameManager.MapNav.userLat, 3);
        Assert.Equal(2, MapWorld.State()["areas"].Count());
    }

    [Fact]
    public void TheTutorialTakesOnlyTheTapsItsStepAsksFor()
    {
        TutorialWorld.Start();
        TutorialWorld.Tutorial();
        // At Step1_1 a map tap is refused, so no popup opens.
        Session.Run("tap Managers/game/gridOverlay " + TutorialWorld.PlayerPlace, "wait 0.5");
        Assert.False(Session.Shown("UIRoot/GUI/popupMenu"));

        Session.Run(Enumerable.Repeat(TutorialWorld.Next, 5).ToArray());
        // At Step4_1 the Next button is hidden, so the step waits for its own action, and the cafe
        // and evolved-area taps are ignored.
        Assert.False(Session.Shown("Managers/tutorialManager/tutorialPanel/buttonNext"));
        Session.Run(TutorialWorld.Cafe, "wait 0.5", "tap Managers/game/gridOverlay " + TutorialWorld.EvolvedPlace, "wait 0.5");
        Assert.False(Session.Shown("UIRoot/GUI/popupMenu"));
        Assert.Equal(TutorialStep.Step4_1, Tutorial.CurrentStep);

        Session.Run("tap Managers/game/gridOverlay " + TutorialWorld.PlayerPlace, "wait 0.5", TutorialWorld.Right, "wait 0.5", TutorialWorld.Next, TutorialWorld.Next, "wait 1");
        // At Step5_1 the bank click does not advance the step. The cafe opens its popup, but its
        // top-right button shows no building info box.
        Session.Run("call Managers/game/mapIconRoot/PointOfInterestBank(Clone) PointOfInterest.OnClick", "wait 0.5");
        Assert.Equal(TutorialStep.Step5_1, Tutorial.CurrentStep);
        Session.Run(TutorialWorld.Cafe, "wait 0.5", "call UIRoot/GUI/popupMenu/TopRightAnchor/popupButtonsPrefabRight(Clone) PopupButton.OnClick");
        Assert.False(Session.Shown("UIRoot/GUI/gameInfoPopupBoxes/buildingBox"));
    }

    [Fact]
    public void SignUpSendsTheFormWithTheFactionAndPlaceThenLogsTheNewPlayerIn()
    {
        TutorialWorld.Start();
        TutorialWorld.SignupShown();
        TutorialWorld.Submit("annie", "annie@x.io", "secret12");
        // Submitting first shows the terms box; only OK sends the sign-up.
        Assert.StartsWith("By signing up you accept our terms", MapSession.Label("UIRoot/GUI/messageBox/label"));

        // OK sends the sign-up and then logs in, saving the email and password. The new player is
        // players[2] after the two prepared ones. In firstPosition, index 1 holds the latitude,
        // about 46.07.
        string output = Session.Run("call UIRoot/GUI/messageBox MessageBox.OnOK", "wait 2");
        Assert.Contains("api/user/login", output);
        Assert.Equal("annie@x.io", PlayerPrefs.GetString("drasania.email"));
        Assert.Equal("secret12", PlayerPrefs.GetString("drasania.password"));
        JObject annie = (JObject)MapWorld.State()["players"][2];
        Assert.Equal(new[] { "annie", "human", SystemInfo.deviceUniqueIdentifier }, new[] { (string)annie["username"], (string)annie["faction"], (string)annie["deviceId"] });
        Assert.Equal(46.07, (double)annie["firstPosition"][1], 3);
        Assert.True(Session.Shown("UIRoot/GUI/joinTeamPanel"));
    }

    [Fact]
    public void SignUpRefusesABadFormDeclinedTermsAndAnEmailTaken()
    {
        TutorialWorld.Start();
        TutorialWorld.SignupShown();
        const string message = "UIRoot/GUI/messageBox/label";
        // Each submit reports only its first failure, in the order nickname, email, password;
        // "ann" has 3 characters, under the minimum of 4.
        TutorialWorld.Submit("ann", "annie@x.io", "secret12");
        Assert.Equal("Nick name must be at least 4 characters", MapSession.Label(message));
        TutorialWorld.Submit("annie", "annie.x.io", "abc");
        Assert.Equal("Enter a valid email address", MapSession.Label(message));
        TutorialWorld.Submit("annie", "annie@x.io", "abc");
        Assert.Equal("Password must be at least 4 characters", MapSession.Label(message));

        TutorialWorld.Submit("annie", "annie@x.io", "secret12");
        // Cancel on the terms box sends no user/signup request.
        string output = Session.Run("call UIRoot/GUI/messageBox MessageBox.OnCancel", "wait 1");
        Assert.DoesNotContain("user/signup", output);

        // The address belongs to a prepared player, so the server refuses it. Nothing is saved and
        // the form stays open.
        TutorialWorld.Submit("annie", "hu@x.io", "secret12");
        Session.Run("call UIRoot/GUI/messageBox MessageBox.OnOK", "wait 1");
        Assert.Equal("This email is already in use", MapSession.Label(message));
        Assert.False(PlayerPrefs.HasKey("drasania.email"));
        Assert.True(Session.Shown("UIRoot/GUI/signup"));
    }

    [Fact]
    public void FacebookSignUpAsksTheNicknameAndSendsARandomPasswordOnlyForTheDevicesAccount()
    {
        TutorialWorld.Start("--facebook", "77,Bob,bob@x.io");
        TutorialWorld.SignupShown();
        Session.Run("call UIRoot/GUI/signup SignupPanel.OnSignupWithFacebookButtonClicked", "wait 0.5",
            "type UIRoot/GUI/nicknamePanel/nicknameInput bobby", "call UIRoot/GUI/nicknamePanel NicknamePanel.Submit",
            "call UIRoot/GUI/messageBox MessageBox.OnOK", "wait 2");
        JObject bob = (JObject)MapWorld.State()["players"][2];
        Assert.Equal(new[] { "bob@x.io", "bobby" }, new[] { (string)bob["email"], (string)bob["username"] });
        Assert.Equal(16, PlayerPrefs.GetString("drasania.password").Length);
        Assert.True(Session.Shown("UIRoot/GUI/joinTeamPanel"));

        // Without --facebook, the Facebook button opens no nickname panel and creates no player,
        // so only the two prepared players remain.
        TutorialWorld.Start();
        TutorialWorld.SignupShown();
        Session.Run("call UIRoot/GUI/signup SignupPanel.OnSignupWithFacebookButtonClicked", "wait 0.5");
        Assert.False(Session.Shown("UIRoot/GUI/nicknamePanel"));
        Assert.Equal(2, MapWorld.State()["players"].Count());
    }

    [Fact]
    public void TheIntroVideoPlaysOnTheFirstStartAndATapRunsTheLoginAndRestartsTheMusic()
    {
        MapSession.Start();
        // On a first start, after 6 seconds the Main scene shows the intro video with the
        // background music stopped. Clicking the video stops it, shows the faction choice and
        // starts the music again.
        string output = Session.Run("wait 6");
        Assert.Equal("Main", Session.Run("scene").Trim());
        Assert.True(Session.Shown("UIRoot/GUI/videoManager/introVideo"));
        Assert.Contains("[audio] backgroundMusic stops", output);

        output = Session.Run("call UIRoot/GUI/videoManager/introVideo StopVideo.OnClick");
        Assert.False(Session.Shown("UIRoot/GUI/videoManager/introVideo"));
        Assert.True(Session.Shown("UIRoot/GUI/factionSelection"));
        Assert.Contains("[audio] backgroundMusic plays", output);
    }
}
