using Newtonsoft.Json.Linq;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// The tile path of 45,9 at level 17, the place CreatingAMatch starts at. db commands take this
    /// slash path as it stands. Player and the direct SelectToken calls turn every slash into a dot
    /// to walk the same nodes in the parsed tree.
    /// </summary>
    static readonly string Game = "matches/" + new Coordinates(45.0, 9.0).TilePath(17) + "/games/gameID-1";

    /// <summary>A signed-up user at 45,9 with a blaster, creating a match: its place is asked.</summary>
    static void CreatingAMatch()
    {
        // The --blaster option gives ann a blaster, so the match start prints the BLE writes the
        // tests check.
        Session.SignedUp("ann@x.io", "secret12", "ann", "--location", "45.0,9.0", "--blaster", "Inceptor-7");
        // Each wait lets the game run that long before the next command, so the pages opened by
        // the previous call exist when the next one is found by path.
        Session.Run("wait 10", "call UIRoot/MainMenu/FightTab UIFightPage.OnQuickMatchButtonPressed", "wait 1",
            "call UIRoot/QuickMatchPage UIQuickMatchPage.OnCreateMatchButtonPressed", "wait 3");
    }

    /// <summary>
    /// A signed-up user with a blaster who creates an indoor deathmatch (elimination, or respawn
    /// when the slider is swiped) and is in its lobby.
    /// </summary>
    static void InLobby(bool respawn = false)
    {
        CreatingAMatch();
        // With respawn the slider is swiped 200. Otherwise "wait 0" takes its place and does
        // nothing.
        Session.Run("call UIRoot/IndoorOutdoorSelectionPage UIIndoorOutdoorSelectionPage.OnIndoorButtonPressed", "wait 1",
            respawn ? "swipe UIRoot/IndoorMatchSelectionPage/slider 200" : "wait 0", "wait 1",
            "call UIRoot/IndoorMatchSelectionPage UIIndoorMatchSelectionPage.OnDeathMatchButtonPressed", "wait 3");
    }

    /// <summary>The lobby with bob, a medic of the evolved team, then the match after the countdown.</summary>
    static string InMatch(bool respawn = false)
    {
        InLobby(respawn);
        // bob joins by being written into the lobby's players node as playerID-2, on team 1 with
        // class 2. The 45-second wait covers the countdown, so the returned log holds the match
        // start's output, including the CONFIG and PLAY writes.
        return Session.Run("db " + Game + "/players/playerID-2 {\"id\":2,\"username\":\"bob\",\"team\":1,\"playerClassType\":2,\"life\":100,\"armor\":10,\"maxLife\":100,\"maxArmor\":10}",
            "wait 45");
    }

    /// <summary>
    /// An outdoor team deathmatch with respawn points: ann of the humans at 45,9, bob of the
    /// evolved 20 m north and cid of the humans, in the match after the lobby.
    /// </summary>
    static void InOutdoorMatch()
    {
        CreatingAMatch();
        // The slider is dragged to pick respawn, then the human team is chosen, default respawn
        // points are made and confirmed, and the message box is dismissed. bob sits 0.0002° of
        // latitude north, about 22 m. After the lobby ann moves to 45.00001, about 1 m north,
        // where the claymores are later dropped.
        Session.Run("call UIRoot/IndoorOutdoorSelectionPage UIIndoorOutdoorSelectionPage.OnOutdoorButtonPressed", "wait 2",
            "call UIRoot/OutdoorMatchSelectionPage/slider MatchTypeSwipe.OnDrag 5,0", "wait 1",
            "call UIRoot/OutdoorMatchSelectionPage UIOutdoorMatchSelectionPage.OnTeamDeathMatchButtonPressed", "wait 1",
            "call UIRoot/TeamSelectionPage UITeamSelectionPage.OnHumanButtonPressed", "wait 3",
            "call RadarManagerMapBox RadarManagerMapBox.CreateDefaultRespawnPoints", "wait 1",
            "call UIRoot/RespawnPointSelectionPage UIRespawnPointSelectionPage.OnRespawnPointConfirmation", "wait 0.5",
            "call PopupManager/messageBox/buttonContainer/ButtonPrefab(Clone) Button.onClick.Invoke", "wait 4",
            "db " + Game + "/players/playerID-2 {\"id\":2,\"username\":\"bob\",\"team\":1,\"life\":100,\"armor\":10,\"coordinates\":{\"latitude\":45.0002,\"longitude\":9.0}}",
            "db " + Game + "/players/playerID-3 {\"id\":3,\"username\":\"cid\",\"team\":0,\"life\":100,\"armor\":10}",
            "wait 45", "location 45.00001,9.0", "wait 2");
    }

    static JToken Player(int id)
    {
        // The database file is parsed again on every call, so each read sees the latest write.
        // SelectToken gives null when the node is gone, which the leaving test relies on.
        return Session.Database().SelectToken(Game.Replace('/', '.') + ".players.playerID-" + id);
    }

    [Fact]
    public void LobbyTakesAPlayerIdSetsClassAndTeamListsThePlayersAndStartsTheMatch()
    {
        InLobby();
        // With ann alone in the lobby, playerIDs reads as 1.
        Assert.Equal(1, (int)Session.Database().SelectToken(Game.Replace('/', '.') + ".playerIDs"));
        Assert.Equal("ann", (string)Player(1)["username"]);

        // Picking Sniper and swiping the team button moves ann to the evolved team. bob is then
        // written in with class 2 on team 1, so the evolved list counts two players, one of them a
        // medic.
        Session.Run("call UIRoot/ClassSelection/Sniper UiBtn.OnMouseDown", "wait 0.5", "swipe UIRoot/ClassSelection/switchteamButton 200", "wait 1",
            "db " + Game + "/players/playerID-2 {\"id\":2,\"username\":\"bob\",\"team\":1,\"playerClassType\":2}", "wait 2");
        Assert.Equal((int)PlayerClassType.SNIPER, (int)Player(1)["playerClassType"]);
        Assert.Equal((int)Team.EVOLVED, (int)Player(1)["team"]);
        Assert.Equal("02", Session.Text("UIRoot/ClassSelection/evolvedListManager/Total"));
        Assert.Equal("01", Session.Text("UIRoot/ClassSelection/evolvedListManager/medic"));
        Assert.Contains("bob", Session.Run("tree"));

        // Thirty more seconds end the lobby countdown and load the quick match scene.
        Session.Run("wait 30");
        Assert.Equal(Global.FPSQuickMatchSceneName, Session.Run("scene").Trim());
    }

    [Fact]
    public void MatchConfiguresTheBlasterShootsReloadsSwitchesWeaponAndTakesHitsOnArmourThenLife()
    {
        string log = InMatch();
        // The hex payloads are compared as exact strings taken from the log InMatch returned.
        Assert.Contains("BLE write CONFIG 0101000064", log);
        Assert.Contains("BLE write PLAY 01", log);
        Assert.True((long)Player(1)["lastSeen"] > 0);
        Assert.Equal("030", Session.Text("IngameHud/currentAmmo"));

        // Holding the trigger for 2 seconds fires more than once, so the magazine drops below 30,
        // and the timer shows under ten minutes left.
        log = Session.Run("call IngameHud/shootButton HudButton.OnMouseDown", "wait 2", "call IngameHud/shootButton HudButton.OnMouseUp", "wait 1");
        Assert.Contains("BLE write SHOOT 000A0200", log);
        Assert.NotNull(Player(1)["lastShootAt"]);
        Assert.True(int.Parse(Session.Text("IngameHud/currentAmmo")) < 30);
        Assert.StartsWith("09:", Session.Text("IngameHud/timer"));
        // A face in front of the camera makes a headshot: the damage sent doubles.
        log = Session.Run("face on", "call IngameHud/shootButton HudButton.OnMouseDown", "wait 0.5", "call IngameHud/shootButton HudButton.OnMouseUp", "face off", "wait 1");
        Assert.Contains("BLE write SHOOT 000A0400", log);
        Assert.True(GameManager.playerManager.CurrentWeapon.OnIdle());

        // For example, with 24 rounds left and 90 in reserve, the reload fills back to 30 and
        // takes 6 from the reserve, leaving 84.
        int loaded = int.Parse(Session.Text("IngameHud/currentAmmo"));
        int reserve = GameManager.playerManager.CurrentWeapon.TotalAmmoCount;
        Session.Run("call IngameHud/reloading HudButton.OnMouseDown", "call IngameHud/reloading HudButton.OnMouseUp", "wait 2");
        Assert.Equal("030", Session.Text("IngameHud/currentAmmo"));
        // The rounds still loaded stay: only those fired come out of the reserve.
        Assert.Equal(reserve - (30 - loaded), GameManager.playerManager.CurrentWeapon.TotalAmmoCount);

        // A swipe of 200 switches to the handgun, whose magazine shows 15.
        Session.Run("swipe IngameHud/weaponAnimator 200", "wait 1");
        Assert.True(Session.Shown("GameCamera/HandGun(Clone)"));
        Assert.Equal("015", Session.Text("IngameHud/currentAmmo"));
        // A tap, with no sideways move, keeps the weapon.
        Session.Run("swipe IngameHud/weaponAnimator 0", "wait 1");
        Assert.True(Session.Shown("GameCamera/HandGun(Clone)"));

        // Bob's blaster hits ann's: 60 life left of 100 and 10 armour.
        Session.Run("blaster hit 02010100003c", "wait 1");
        Assert.Equal("060", Session.Text("IngameHud/health"));
        Assert.Equal("000", Session.Text("IngameHud/armor"));
        Assert.Equal(60, (int)Player(1)["life"]);

        // A second hit kills ann: deathCount becomes 1 and the player manager marks her dead.
        Session.Run("blaster hit 020101000100", "wait 1");
        Assert.Equal(1, (int)Player(1)["deathCount"]);
        Assert.True(GameManager.playerManager.isMainPlayerDead);

        // The host deletes the match: its rules go, and the player's manager hears of it.
        Assert.Contains("Analytics event match_status {match: deleted", Session.Run("db " + Game + " null", "wait 1"));
    }

    [Fact]
    public void EliminationEndsWithTheResultsByScoreAndOkGoesBackToMain()
    {
        InMatch();
        // In the elimination match ann dies, and bob's score is set to 30. Six seconds later the
        // free-for-all results open with bob first and ann's defeat badge.
        Session.Run("blaster hit 020101000100", "wait 1", "db " + Game + "/players/playerID-2/score 30", "wait 6");
        Assert.Equal(Global.leaderboardsSceneName, Session.Run("scene").Trim());
        Assert.Equal("bob", Session.Text("FFAMatchResultManager/ParentScoreboards/PersonPrefab(Clone)/gamerTag"));
        Assert.Equal("01", Session.Text("FFAMatchResultManager/ParentScoreboards/PersonPrefab(Clone)/rank"));
        Assert.True(Session.Shown("FFAMatchResultManager/DefeatBadge"));

        Session.Run("call FFAMatchResultManager FFAMatchResultManager.OnOkPressed", "wait 3");
        Assert.Equal(Global.FPSMainSceneName, Session.Run("scene").Trim());
    }

    [Fact]
    public void InARespawnMatchTheRevengeButtonBringsThePlayerBack()
    {
        InMatch(true);
        // In a respawn match a death shows the eliminated HUD instead of ending the match.
        Session.Run("blaster hit 020101000100", "wait 5");
        Assert.Equal("GO TO A SAFE POINT AND PRESS REVENGE TO RESPAWN", Session.Text("IngameHud/eliminatedHUD/Front"));

        string log = Session.Run("call IngameHud/respawnButton HudButton.OnMouseDown", "wait 12");
        // The CONFIG written on respawn differs from the match start's by one byte.
        Assert.Contains("BLE write CONFIG 0101000164", log);
        Assert.Equal("100", Session.Text("IngameHud/health"));
        Assert.Equal(100, (int)Player(1)["life"]);
        Assert.False(GameManager.playerManager.isMainPlayerDead);
    }

    [Fact]
    public void AKillGivesFirstBloodAndTheKillFeedAndWinsTheEliminationMatch()
    {
        InMatch();
        // A hit notification is written for ann's kill of bob; its array is passed to the game as
        // it stands.
        Session.Run("db " + Game + "/notificationHit/h1 {\"data\":[1,2,1,1,1,0,110]}", "wait 0.5");
        // First Blood, Brutal Kill (110 damage) and the elimination: 15 each.
        Assert.Equal(45, (int)Player(1)["score"]);
        Assert.Equal(1, (int)Player(1)["killCount"]);
        Assert.Equal("FIRST BLOOD", Session.Text("BonusScoreNotification/title"));
        Assert.Contains("KillNotificationCX", Session.Run("tree"));

        // Setting bob's life to 0 ends the elimination with ann the only one alive, so she wins.
        Session.Run("db " + Game + "/players/playerID-2/life 0", "wait 6");
        Assert.Equal(Global.leaderboardsSceneName, Session.Run("scene").Trim());
        Assert.Equal("ann", Session.Text("FFAMatchResultManager/ParentScoreboards/PersonPrefab(Clone)/gamerTag"));
        Assert.True(Session.Shown("FFAMatchResultManager/VictoryBadge"));
        Assert.False(Session.Shown("FFAMatchResultManager/DefeatBadge"));
    }

    [Fact]
    public void AnEliminationLeftWithoutADeathAndWithEqualKillsAndScoresIsADraw()
    {
        InMatch();
        // Here nobody has a kill or a score when bob's life goes to 0, and ann never died, so
        // neither badge of winning or losing shows, only the draw.
        Session.Run("db " + Game + "/players/playerID-2/life 0", "wait 6");
        Assert.Equal(Global.leaderboardsSceneName, Session.Run("scene").Trim());
        Assert.True(Session.Shown("FFAMatchResultManager/DrawBadge"));
        Assert.False(Session.Shown("FFAMatchResultManager/VictoryBadge"));
        Assert.False(Session.Shown("FFAMatchResultManager/DefeatBadge"));
    }

    [Fact]
    public void TeamEliminationGivesTheTeamResultsToTheTeamLeftAlive()
    {
        CreatingAMatch();
        // An indoor team deathmatch with ann on the humans and bob on team 1. ann is eliminated
        // and bob's score set, so the team results show ann's side defeated.
        Session.Run("call UIRoot/IndoorOutdoorSelectionPage UIIndoorOutdoorSelectionPage.OnIndoorButtonPressed", "wait 1",
            "call UIRoot/IndoorMatchSelectionPage UIIndoorMatchSelectionPage.OnTeamDeathMatchButtonPressed", "wait 1",
            "call UIRoot/TeamSelectionPage UITeamSelectionPage.OnHumanButtonPressed", "wait 3",
            "db " + Game + "/players/playerID-2 {\"id\":2,\"username\":\"bob\",\"team\":1,\"life\":100,\"armor\":10}", "wait 45",
            "blaster hit 020101000100", "wait 1", "db " + Game + "/players/playerID-2/score 30", "wait 6");
        Assert.Equal(Global.teamLeaderboardsSceneName, Session.Run("scene").Trim());
        Assert.Equal("ann", Session.Text("TDMatchResultManager/HumanScoreBoard/HumanPrefabs(Clone)/gamerTag"));
        Assert.Equal("bob", Session.Text("TDMatchResultManager/EvolvedScoreBoard/EvolvedPrefab(Clone)/gamerTag"));
        Assert.True(Session.Shown("TDMatchResultManager/defeatBadge"));
        Assert.False(Session.Shown("TDMatchResultManager/victoryBadge"));
    }

    [Fact]
    public void ADroppedAmmoKitIsPublishedAndPickedUpOnlyAnEnemyClaymoreHitsAndTheDeadRespawnAtAPoint()
    {
        InOutdoorMatch();
        // Shooting and reloading leave four magazines in reserve; the kit, with a loaded clip, brings a fifth.
        Session.Run("call IngameHud/shootButton HudButton.OnMouseDown", "wait 1", "call IngameHud/shootButton HudButton.OnMouseUp", "wait 1",
            "call IngameHud/reloading HudButton.OnMouseDown", "call IngameHud/reloading HudButton.OnMouseUp", "wait 2");
        // After the shot and the reload the HUD counts four magazines in reserve.
        Assert.Equal("04", Session.Text("IngameHud/currentClip"));
        string log = Session.Run("call IngameHud/ability HudButton.OnMouseDown", "call IngameHud/ability HudButton.OnMouseUp", "wait 3");
        // The drop's key is not known to the test, so the first child of notificationAbilityDrop
        // is taken.
        JProperty drop = (JProperty)Session.Database().SelectToken(Game.Replace('/', '.') + ".notificationAbilityDrop").First;
        Assert.Equal((int)AbilityType.AMMOKIT, (int)drop.Value["abilityType"]);
        Assert.Equal(1, (int)drop.Value["ownerID"]);
        Assert.Contains("[ABILITY] manageAmmoKitEffects", log);
        Assert.Contains("ammoCratePrefab(Clone)", Session.Run("tree"));
        Assert.Equal("05", Session.Text("IngameHud/currentClip"));

        // A claymore template. Each % becomes the owner ID, which also builds the key and id. It
        // lies at ann's spot with radius 3 and value 100.
        string claymore = "/notificationAbilityDrop/c% {\"id\":\"c%\",\"abilityType\":3,\"abilityName\":\"CLAYMORE\",\"ownerID\":%,\"radius\":3,\"value\":100,\"duration\":60,\"spawnTime\":" + DataConnection.ServerTimestamp + ",\"location\":{\"latitude\":45.00001,\"longitude\":9.0}}";
        // cid, owner 3, is on ann's team, so his claymore leaves her life at 100.
        Session.Run("db " + Game + claymore.Replace("%", "3"), "wait 2");
        Assert.Equal(100, (int)Player(1)["life"]);
        // bob's claymore hits: its 100 takes the 10 armour, and the other 90 come from life,
        // leaving 10.
        Session.Run("db " + Game + claymore.Replace("%", "2"), "wait 2");
        Assert.Equal(0, (int)Player(1)["armor"]);
        Assert.Equal(10, (int)Player(1)["life"]);

        // Dead, the player comes back only inside a respawn point's radius (10 m); the HUD keeps the teams' kills.
        Session.Run("blaster hit 020101000100", "wait 12");
        Assert.True(GameManager.playerManager.isMainPlayerDead);
        // enemyScore counts the other team's kills: one, for ann's death.
        Assert.Equal("01", Session.Text("IngameHud/enemyScore"));
        // The move to longitude 9.000254 is about 20 m east of the start, and the wait gives the
        // respawn time to happen. The CONFIG then matches the respawn one seen in the indoor test.
        log = Session.Run("location 45.0,9.000254", "wait 12");
        Assert.Contains("BLE write CONFIG 0101000164", log);
        Assert.False(GameManager.playerManager.isMainPlayerDead);
    }

    [Fact]
    public void TheRadarShowsAnEnemyForAWhileAfterShootingAndTheMapOpensAndCloses()
    {
        InOutdoorMatch();
        // A lastShootAt equal to the server timestamp marks bob as having just fired, so his radar
        // entry and enemy marker appear.
        Session.Run("db " + Game + "/players/playerID-2/lastShootAt " + DataConnection.ServerTimestamp, "wait 0.5");
        Assert.True(Session.Shown("RadarManagerMapBox/playersContainer/player_Name_bob_Id_2"));
        Assert.Contains("enemyPrefab(Clone)", Session.Run("tree"));
        // A lastShootAt 3000 below the timestamp is old enough that bob drops off the radar.
        Session.Run("db " + Game + "/players/playerID-2/lastShootAt " + (DataConnection.ServerTimestamp - 3000), "wait 0.5");
        Assert.False(Session.Shown("RadarManagerMapBox/playersContainer/player_Name_bob_Id_2"));

        // The map camera shows only while the radar button is held.
        Session.Run("call IngameHud/radarButton HudButton.OnMouseDown", "wait 1");
        Assert.True(Session.Shown("IngameHud/mapCapera"));
        Session.Run("call IngameHud/radarButton HudButton.OnMouseUp", "wait 1");
        Assert.False(Session.Shown("IngameHud/mapCapera"));
    }

    [Fact]
    public void LeavingTheMatchRemovesThePlayerAndOpensMainWhereANewGameInvitesAgain()
    {
        InMatch();
        Session.Run("call IngameHud IngameHud.ShowProfileMenu", "wait 0.5");
        Assert.Equal("ann", Session.Text("PopupManager/ProfileMenu/userName"));

        // Leaving writes PLAY 00 where the start wrote 01, removes ann's player node, and loads
        // the main scene.
        string log = Session.Run("call PopupManager/ProfileMenu InGameProfileMenu.OnLeaveMatchPressed", "call PopupManager/ProfileMenu InGameProfileMenu.QuitMatch", "wait 4");
        Assert.Contains("BLE write PLAY 00", log);
        Assert.Null(Player(1));
        Assert.Equal(Global.FPSMainSceneName, Session.Run("scene").Trim());

        // A new game, gameID-5 on the same tile, lists a player named bob. Back in main, ann gets
        // an invite popup whose text ends with that name.
        Session.Run("db " + Game.Replace("gameID-1", "gameID-5") + " {\"ownerID\":\"u2\",\"matchRules\":{\"matchType\":1,\"placeType\":1,\"gameID\":5,\"matchStartTime\":" + DataConnection.ServerTimestamp + "},\"players\":{\"playerID-1\":{\"username\":\"bob\"}}}", "wait 2");
        Assert.EndsWith("INVITED BY\nbob", Session.Text("PopupManager/messageBox/text"));
    }
}
