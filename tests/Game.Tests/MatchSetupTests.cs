/*
 * Drives the blaster game's quick-match flow through Session, which starts a signed-up run, runs
 * text commands and exposes the realtime database as JSON. A match lives under matches, keyed by
 * the zoom-17 tile path of the player's position. The tests write to that node with db commands to
 * act as other users, then check the booking under taken, the game counter, the stored games, the
 * pages shown and the scene loaded. Most tests press the same chain of page buttons, each followed
 * by a wait so the page and database writes can finish.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MatchSetupTests
{
    /// <summary>
    /// Database key of the match area at the position Ready passes with --location.
    /// </summary>
    static readonly string Tile = new Coordinates(45.0, 9.0).TilePath(17);

    /// <summary>A signed-up user at 45,9 whose blaster is connected and secured.</summary>
    static string Ready()
    {
        // The --blaster option supplies a connected blaster, and the ten-second wait lets the
        // signed-up run settle.
        return Session.SignedUp("ann@x.io", "secret12", "ann", "--location", "45.0,9.0", "--blaster", "Inceptor-7") + Session.Run("wait 10");
    }

    static JToken Match()
    {
        // Null when there is no matches node or nothing under this tile yet.
        return Session.Database()["matches"]?[Tile];
    }

    [Fact]
    public void QuickMatchBooksTheAreaAndShowsAnotherUsersBooking()
    {
        Ready();
        Assert.NotNull(Session.Database()["usersPrivate"][Auth.Instance.UserId]["activation"]["location"]);
        Session.Run("location 45.001,9.0", "wait 3");
        // Moving the player must update the stored last location, compared to three decimals.
        Assert.Equal(45.001, (double)Session.Database()["usersPrivate"][Auth.Instance.UserId]["lastLocation"]["latitude"], 3);

        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnQuickMatchButtonPressed", "wait 1",
            "db matches/" + Tile + "/taken {\"ownerID\":\"u2\",\"username\":\"bob\",\"createdAt\":1}", "wait 0.5");
        Assert.True(Session.Shown("UIRoot/QuickMatchPage/ReservedBy/ReservedNotice"));
        Assert.Equal("bob", Session.Text("UIRoot/QuickMatchPage/ReservedBy/uname"));
        Session.Run("db matches/" + Tile + "/taken null", "wait 0.5");
        Assert.True(Session.Shown("UIRoot/QuickMatchPage/ReservedBy/CreateMatchButton"));

        // Creating the match books the tile under the player's own id and name and moves to the
        // match configuration scene.
        Session.Run("call UIRoot/QuickMatchPage UIQuickMatchPage.OnCreateMatchButtonPressed", "wait 3");
        Assert.Equal("ann", (string)Match()["taken"]["username"]);
        Assert.Equal(Auth.Instance.UserId, (string)Match()["taken"]["ownerID"]);
        Assert.Equal(Global.FPSMatchConfigurationSceneName, Session.Run("scene").Trim());
        Assert.True(Session.Shown("UIRoot/IndoorOutdoorSelectionPage"));
    }

    [Fact]
    public void QuickMatchSendsAnonymousUsersToTheNoteAndConnectsABlasterThatIsNotReady()
    {
        Session.StartInMain();
        // Without an account, creating a match shows the warning page.
        Session.Run("wait 8", "call PageManager PageManager.ShowPage QuickMatchPage", "wait 1", "call UIRoot/QuickMatchPage UIQuickMatchPage.OnCreateMatchButtonPressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/TacticalUserWarning"));

        Session.SignedUp("ann@x.io", "secret12", "ann");
        // After signing up but with no --blaster option, creating a match starts the blaster
        // connection and stays on the quick-match page.
        string log = Session.Run("call PageManager PageManager.ShowPage QuickMatchPage", "wait 1", "call UIRoot/QuickMatchPage UIQuickMatchPage.OnCreateMatchButtonPressed", "wait 1");
        Assert.Contains("[InceptorConfigManager] StartBleAndConnectToInceptor", log);
        Assert.True(Session.Shown("UIRoot/QuickMatchPage"));
    }

    [Fact]
    public void IndoorDeathmatchRequestsAWrappingGameIdAndOpensTheLobby()
    {
        Ready();
        // The game counter is preset to 7; after the deathmatch it must read 1, so the new game is
        // stored as gameID-1.
        Session.Run("db matches/" + Tile + "/gameIDs 7", "call UIRoot/MainMenu/FightTab UIFightPage.OnQuickMatchButtonPressed", "wait 1",
            "call UIRoot/QuickMatchPage UIQuickMatchPage.OnCreateMatchButtonPressed", "wait 3",
            "call UIRoot/IndoorOutdoorSelectionPage UIIndoorOutdoorSelectionPage.OnIndoorButtonPressed", "wait 1");
        Assert.Equal(PlaceType.INDOOR, GlobalGameManager.matchRules.placeType);
        Assert.True(Session.Shown("UIRoot/IndoorMatchSelectionPage"));

        Session.Run("call UIRoot/IndoorMatchSelectionPage UIIndoorMatchSelectionPage.OnDeathMatchButtonPressed", "wait 3");
        Assert.Equal(1, (int)Match()["gameIDs"]);
        JToken game = Match()["games"]["gameID-1"];
        Assert.Equal(Auth.Instance.UserId, (string)game["ownerID"]);
        // The enum is compared as numbers because the database stores the match type as an
        // integer.
        Assert.Equal((int)MatchType.DEATHMATCH_ELIMINATION, (int)game["matchRules"]["matchType"]);
        Assert.Equal(Global.FPSLobbyConfigurationSceneName, Session.Run("scene").Trim());
    }

    [Fact]
    public void OutdoorStartsTheMapAndBackDropsTheBooking()
    {
        Ready();
        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnQuickMatchButtonPressed", "wait 1",
            "call UIRoot/QuickMatchPage UIQuickMatchPage.OnCreateMatchButtonPressed", "wait 3",
            "call UIRoot/IndoorOutdoorSelectionPage UIIndoorOutdoorSelectionPage.OnOutdoorButtonPressed", "wait 2");
        Assert.Equal(PlaceType.OUTDOOR, GlobalGameManager.matchRules.placeType);
        Assert.True(Session.Shown("UIRoot/OutdoorMatchSelectionPage"));
        Assert.True(Session.Shown("RadarManagerMapBox/map"));
        Assert.True(Session.Shown("LocationProvider"));
        Session.Run("call UIRoot/OutdoorMatchSelectionPage UIOutdoorMatchSelectionPage.OnInfoButtonPressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/OutdoorInfoPage"));

        // Going back from the indoor/outdoor page must remove the booking and return to the main
        // scene.
        Session.Run("call PageManager PageManager.ShowPage IndoorOutdoorSelectionPage", "wait 1",
            "call UIRoot/IndoorOutdoorSelectionPage UIIndoorOutdoorSelectionPage.OnBackButtonPressed", "wait 2");
        Assert.Null(Match()?["taken"]);
        Assert.Equal(Global.FPSMainSceneName, Session.Run("scene").Trim());
    }

    [Fact]
    public void ANewNearbyGameByAnotherUserInvitesAndJoiningCopiesItsRulesAndOpensItsLobbyPage()
    {
        Ready();
        long now = DataConnection.ServerTimestamp;
        // One game template; %T is replaced by a start time so each written game can be older or
        // current.
        string game = "{\"ownerID\":\"u2\",\"matchRules\":{\"matchType\":1,\"placeType\":1,\"gameID\":3,\"matchStartTime\":%T},\"players\":{\"playerID-1\":{\"username\":\"bob\"}}}";
        // Neither a game that started 30000 earlier nor a current one owned by the player itself
        // may invite.
        Session.Run("db matches/" + Tile + "/games/gameID-2 " + game.Replace("%T", (now - 30000).ToString()), "wait 2",
            "db matches/" + Tile + "/games/gameID-4 " + game.Replace("%T", now.ToString()).Replace("u2", Auth.Instance.UserId), "wait 2");
        Assert.DoesNotContain("INVITED BY", Session.Run("tree"));

        // Only a fresh game by another user raises the invitation, whose text names the match type
        // and the inviter.
        Session.Run("db matches/" + Tile + "/games/gameID-3 " + game.Replace("%T", DataConnection.ServerTimestamp.ToString()), "wait 2");
        Assert.Equal("DEATHMATCH\nRESPAWN\n\nINVITED BY\nbob", Session.Text("PopupManager/messageBox/text"));

        Session.Run("call PopupManager/messageBox/buttonContainer/ButtonPrefab(Clone) Button.onClick.Invoke", "wait 3");
        // Joining copies the game's rules, so the rules now carry that game's id.
        Assert.Equal(3, GlobalGameManager.matchRules.gameID);
        Assert.Equal(Global.FPSLobbyConfigurationSceneName, Session.Run("scene").Trim());

        // The older NGUI lobby page the invitation names opens in the lobby, and picks the class.
        Assert.True(Session.Shown("UIRoot/ClassSelectionDeathMatchPage"));
        Session.Run("call UIRoot/ClassSelectionDeathMatchPage UIClassSelectionDeathMatchPage.OnSniperPressed", "wait 1");
        Assert.Equal(PlayerClassType.SNIPER, GameManager.Instance.selectedClassType);
    }

    [Fact]
    public void OutdoorTeamDeathmatchTakesATeamAndRespawnPointsBeforeTheLobby()
    {
        Ready();
        // The drag on the slider switches the outdoor page to the team match types before the team
        // deathmatch button is pressed.
        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnQuickMatchButtonPressed", "wait 1",
            "call UIRoot/QuickMatchPage UIQuickMatchPage.OnCreateMatchButtonPressed", "wait 3",
            "call UIRoot/IndoorOutdoorSelectionPage UIIndoorOutdoorSelectionPage.OnOutdoorButtonPressed", "wait 2",
            "call UIRoot/OutdoorMatchSelectionPage/slider MatchTypeSwipe.OnDrag 5,0", "wait 1",
            "call UIRoot/OutdoorMatchSelectionPage UIOutdoorMatchSelectionPage.OnTeamDeathMatchButtonPressed", "wait 1",
            "call UIRoot/TeamSelectionPage UITeamSelectionPage.OnHumanButtonPressed", "wait 3");
        Assert.Equal(Team.HUMAN, GlobalGameManager.playerTeamForCurrentMatch);
        Assert.Equal(MatchType.TEAM_DEATHMATCH_RESPAWN, GlobalGameManager.matchRules.matchType);
        Assert.True(Session.Shown("UIRoot/RespawnPointSelectionPage"));

        Session.Run("call RadarManagerMapBox RadarManagerMapBox.CreateDefaultRespawnPoints", "wait 1");
        Assert.Equal(2, GlobalGameManager.matchRules.respawnPoints.Count);
        // The default respawn points must lie between 1 and 100 metres from the player's position.
        Assert.All(GlobalGameManager.matchRules.respawnPoints, p => Assert.InRange(Coordinates.DistanceInMeters(new Coordinates(45.0, 9.0), p), 1, 100));

        Session.Run("call UIRoot/RespawnPointSelectionPage UIRespawnPointSelectionPage.OnRespawnPointConfirmation", "wait 0.5");
        Assert.Equal("RESPAWN POINT", Session.Text("PopupManager/messageBox/title"));
        // Confirming the popup stores both points in the game's rules and opens the lobby.
        Session.Run("call PopupManager/messageBox/buttonContainer/ButtonPrefab(Clone) Button.onClick.Invoke", "wait 4");
        Assert.Equal(2, Match()["games"]["gameID-1"]["matchRules"]["respawnPoints"].Count());
        Assert.Equal(Global.FPSLobbyConfigurationSceneName, Session.Run("scene").Trim());
    }
}
