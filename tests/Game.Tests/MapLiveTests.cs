/*
 * Drives the running map game through scripted commands and checks its live behaviour: chat
 * channels, push registration, team creation and joining, invites, password reset mail, logout and
 * referral codes, other players' tracking and drones, and territory activity messages. Each test
 * first brings a session up through MapSession or MapWorld. It then sends command strings to
 * Session.Run and checks the text that call returns, such as request URLs, publish lines and mail
 * lines. It also checks the labels and shown state of named UI objects, and the JSON files the
 * session keeps under Session.Data. The static helpers build those command strings and the prefs
 * JSON, so every test starts from a known saved player.
 */
using System.IO;
using System.Linq;
using DrasaNia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The map game's live parts: chat and push over the PubNub stand-in (started by the world's load,
/// Game.ResetGameWhenMapReady), teams, invites, the forgotten password, logout and referral codes.
/// </summary>
public class MapLiveTests
{
    /// <summary>
    /// Local is built by appending to National, so the local channel's name always begins with the
    /// national one; the chat test publishes into both and reads the history of Local.
    /// </summary>
    const string National = "chat_country_N30E0", Local = National + "_region_N40E10_city_N46E11";

    static string Login(string email, string extra = "")
    {
        return "{\"ints\":{" + extra + "},\"strings\":{\"drasania.email\":\"" + email + "\",\"drasania.password\":\"secret12\"}}";
    }

    /// <summary>The saved player logged in, in Main.</summary>
    static string InGame(string prefs, string username, string faction = "human", params string[] options)
    {
        // Any options given replace the default location entirely, which is why callers that add
        // --contacts must repeat "--location" themselves.
        MapSession.Start(prefs, options.Length > 0 ? options : new[] { "--location", MapSession.Location });
        // The account is signed up after the start, with the same password the login prefs use;
        // the 7 second wait lets the saved login go through, and the caller receives only the
        // output of that wait.
        MapSession.SignUp(username + "@x.io", "secret12", username, faction);
        return Session.Run("wait 7");
    }

    static string CreateTeam(string name)
    {
        // The half-second wait after submitting lets the create-team request answer before the
        // caller checks the panels.
        return Session.Run("call UIRoot/GUI GUIManager.ShowCreateTeamPanel", "type UIRoot/GUI/createTeamPanel/teamNameInput " + name,
            "call UIRoot/GUI/createTeamPanel CreateTeamPanel.CreateTeam", "wait 0.5");
    }

    static void Restart(string prefs)
    {
        // Writing prefs.json before the restart makes the new run read these prefs as its saved
        // state; the restart keeps MapSession.Location.
        File.WriteAllText(Path.Combine(Session.Data, "prefs.json"), prefs);
        Session.Restart("--location", MapSession.Location);
    }

    static JObject PubNub()
    {
        // The tests read this file's "history" object per channel and its "push" object per device
        // token.
        return JObject.Parse(File.ReadAllText(Path.Combine(Session.Data, "pubnub.json")));
    }

    [Fact]
    public void ChatShowsTheChannelsLastMessagesAndWhatThePanelSends()
    {
        MapSession.Start(Login("ann@x.io"), "--location", MapSession.Location);
        MapSession.SignUp("ann@x.io", "secret12", "ann");
        // The second publish is an activity message with no nickname or msg, and the assertion
        // below shows it adds no line to the national chat area.
        Session.Run("publish " + National + " {\"nickname\":\"bob\",\"msg\":\"hello nation\"}", "publish " + National + " {\"activityType\":\"claim\"}", "wait 7");
        ChatAreaController chat = Managers.GUIManager.chatPanel.chatAreaController;
        Assert.Equal("bob: hello nation", chat.nationalGridArea.text);

        // Sending from the local panel must both publish to Local, as the URL check shows, and
        // echo the line locally. The later publish from another sender is appended, so the area
        // reads "ann: hi locals\nbob: hi ann" in arrival order.
        string output = Session.Run("call UIRoot/GUI GUIManager.ShowLocalChat", "type UIRoot/GUI/chatPanel/chatAreaController/messageInput hi locals",
            "call UIRoot/GUI GUIManager.SendChatMessage", "wait 0.5", "publish " + Local + " {\"nickname\":\"bob\",\"msg\":\"hi ann\"}");
        Assert.Contains("http://pubsub.pubnub.com/publish/pub-key/sub-key/0/" + Local + "/0/", output);
        Assert.Equal("ann: hi locals\nbob: hi ann", chat.localGridArea.text);
        // Index 0 of the channel history holds the player's own message, so it was stored first.
        Assert.Equal("hi locals", (string)PubNub()["history"][Local][0]["message"]["msg"]);
    }

    [Fact]
    public void PushRegistersTheClaimedAreasOwnerChannelsForTheDevicesToken()
    {
        // The saved prefs hold a claimedAreaId count of 2 plus the indexed ids [0] and [1]; push
        // is expected to register one channel per claimed area, named area_owner_ followed by the
        // id.
        InGame("{\"ints\":{\"drasania.claimedAreaId\":2},\"strings\":{\"drasania.email\":\"ann@x.io\",\"drasania.password\":\"secret12\","
            + "\"drasania.claimedAreaId[0]\":\"1202213311101\",\"drasania.claimedAreaId[1]\":\"1202213311102\"}}", "ann");
        // Single() asserts that exactly one device token was registered; the token's name is
        // checked to be 32 characters long.
        JProperty device = ((JObject)PubNub()["push"]).Properties().Single();
        Assert.Equal(32, device.Name.Length);
        Assert.Equal(new[] { "area_owner_1202213311101", "area_owner_1202213311102" }, device.Value.Select(c => (string)c));
    }

    [Fact]
    public void FirstRunListsNearbyTeamsOfThePlayersFactionToJoinThenStartsTheGame()
    {
        // A human player creates Wolves and an evolved player creates Shadows. Creating a team
        // opens the invite panel straight away.
        InGame(Login("bob@x.io"), "bob");
        MapSession.SignUp("eve@x.io", "secret12", "eve", "evolved");
        CreateTeam("Wolves");
        Assert.True(Session.Shown("UIRoot/GUI/inviteFriendsPanel"));
        Restart(Login("eve@x.io"));
        Session.Run("wait 7");
        CreateTeam("Shadows");

        // Restarting with "{}" clears the saved login, so the run goes through the faction choice;
        // the sign-up, with OK on the message box, then reaches the join-team panel. Only Wolves
        // is listed there, because teams of the other faction are left out.
        Restart("{}");
        Session.Run("wait 16", "call Managers/gameManager GameManager.ChooseFaction Human", "wait 2", "call UIRoot/GUI GUIManager.ShowSignup none",
            "type UIRoot/GUI/signup/nicknameInput annie", "type UIRoot/GUI/signup/emailInput ann@x.io",
            "type UIRoot/GUI/signup/password1Input secret12", "call UIRoot/GUI/signup SignupPanel.SubmitData",
            "call UIRoot/GUI/messageBox MessageBox.OnOK", "wait 2");
        Assert.Equal("FOUND THESE TEAMS IN CITY_N46E11", MapSession.Label("UIRoot/GUI/joinTeamPanel/subTitle"));
        // Only clones of the list item are rows; the "(Clone)" suffix excludes the template
        // TeamItem itself.
        TeamItem[] rows = Object.FindObjectsOfType<TeamItem>().Where(t => t.name.EndsWith("(Clone)")).ToArray();
        Assert.Equal("Wolves", rows.Single().teamNameLabel.text);

        // Clicking the single row joins that team and reopens the invite panel. Closing it then
        // requests api/user/me and switches to GameMode.Game.
        Session.Run("call UIRoot/GUI/joinTeamPanel/teamScrollList/gridRootController/teamListItemPrefab(Clone)/listButton ListButton.OnClick", "wait 0.5");
        Assert.Equal("Wolves", MapSession.GameManager.Team.name);
        Assert.True(Session.Shown("UIRoot/GUI/inviteFriendsPanel"));

        string output = Session.Run("call UIRoot/GUI GUIManager.CloseInvitePanel", "wait 0.5");
        Assert.Contains("api/user/me", output);
        Assert.Equal(GameMode.Game, MapSession.GameManager.GameMode);
    }

    [Fact]
    public void JoiningATeamOfTheOtherFactionIsRefused()
    {
        InGame(Login("eve@x.io"), "eve", "evolved");
        CreateTeam("Shadows");
        // The team's _id is read from the server's saved state so that JoinTeam can be called with
        // it directly.
        string team = (string)JObject.Parse(File.ReadAllText(Path.Combine(Session.Data, "map-server.json")))["teams"][0]["_id"];
        Restart(Login("ann@x.io"));
        MapSession.SignUp("ann@x.io", "secret12", "ann");
        // Joining the evolved team while logged in as a human shows the refusal and leaves Team
        // null.
        Session.Run("wait 7", "call Managers/wwwManager WWWManager.JoinTeam " + team, "wait 0.5");
        Assert.Equal("This team is of the other faction", MapSession.Label("UIRoot/GUI/messageBox/label"));
        Assert.Null(MapSession.GameManager.Team);
    }

    [Fact]
    public void InvitesGoToTypedOrPickedAddressesAndTheCountLeftIsSaved()
    {
        // --contacts takes "Name <address>" pairs separated by semicolons; each contact's button
        // is named after its name part, as the path ending in gridRoot/Dee shows.
        InGame(Login("ann@x.io"), "ann", "human", "--location", MapSession.Location, "--contacts", "Cy <cy@x.io>;Dee <dee@x.io>");
        // An address without "@" is refused with a message box before any request is sent.
        Session.Run("call UIRoot/GUI/hud/inviteFriendsButton UIButton.OnClick", "type UIRoot/GUI/inviteFriendsPanel/email bob.x.io",
            "call UIRoot/GUI/inviteFriendsPanel InviteFriendsPanel.Invite");
        Assert.Equal("Enter a valid email address", MapSession.Label("UIRoot/GUI/messageBox/label"));

        // After the error box is dismissed, picking a contact supplies its address. One sent
        // invite leaves 9, both on the label and in the saved drasania.PlayerInvites pref.
        string output = Session.Run("call UIRoot/GUI/messageBox MessageBox.OnOK", "call UIRoot/GUI/inviteFriendsPanel/contactListPanel/gridRoot/Dee ListButton.OnClick",
            "call UIRoot/GUI/inviteFriendsPanel InviteFriendsPanel.Invite", "wait 0.5");
        Assert.Contains("[map server] mail to dee@x.io: ann invites you", output);
        Assert.Equal("Number of invites remaining: 9", MapSession.Label("UIRoot/GUI/inviteFriendsPanel/invitesRemainingMessage"));
        Assert.Equal(9, PlayerPrefs.GetInt("drasania.PlayerInvites"));
    }

    [Fact]
    public void TheLastInviteClosesThePanelAndNoneLeftSendsNothing()
    {
        // Starting with drasania.PlayerInvites at 1, the invite uses the last one, and OK on its
        // message closes the panel back to the HUD. A second attempt with none left sends no
        // user/invite request and shows the no-invites message.
        InGame(Login("ann@x.io", "\"drasania.PlayerInvites\":1"), "ann");
        Session.Run("call UIRoot/GUI GUIManager.ShowInviteFriendsPanel", "type UIRoot/GUI/inviteFriendsPanel/email cy@x.io",
            "call UIRoot/GUI/inviteFriendsPanel InviteFriendsPanel.Invite", "wait 0.5", "call UIRoot/GUI/messageBox MessageBox.OnOK");
        Assert.False(Session.Shown("UIRoot/GUI/inviteFriendsPanel"));
        Assert.True(Session.Shown("UIRoot/GUI/hud"));

        string output = Session.Run("call UIRoot/GUI GUIManager.ShowInviteFriendsPanel", "call UIRoot/GUI/inviteFriendsPanel InviteFriendsPanel.Invite", "wait 0.5");
        Assert.DoesNotContain("user/invite", output);
        Assert.Equal("You don't have any invites left.", MapSession.Label("UIRoot/GUI/messageBox/label"));
    }

    [Fact]
    public void ForgottenPasswordMailsOnlyAKnownAddress()
    {
        MapSession.Start();
        MapSession.SignUp("ann@x.io", "secret12", "ann");
        // An unknown address gets an error box and the prompt stays open; resubmitting a known
        // address mails the reset link and closes the prompt.
        Session.Run("call UIRoot/MainMenu MainMenuManager.ShowLoginPanel", "call UIRoot/MainMenu MainMenuManager.ShowEmailPrompt",
            "type UIRoot/MainMenu/emailPrompt/emailInput bob@x.io", "call UIRoot/MainMenu/emailPrompt EmailPanel.SubmitData", "wait 0.5");
        Assert.Equal("No user with this email", MapSession.Label("UIRoot/MainMenu/messageBox/label"));

        string output = Session.Run("type UIRoot/MainMenu/emailPrompt/emailInput ann@x.io", "call UIRoot/MainMenu/emailPrompt EmailPanel.SubmitData", "wait 0.5");
        Assert.Contains("[map server] mail to ann@x.io: a link to reset your password", output);
        Assert.False(Session.Shown("UIRoot/MainMenu/emailPrompt"));
    }

    [Fact]
    public void LogoutShowsTheFactionChoiceAndAReferralCodeStartsTheTutorialInTheReferrersFaction()
    {
        InGame(Login("ann@x.io"), "ann");
        // Logout shows the faction choice and removes the saved email.
        Session.Run("call Managers/wwwManager WWWManager.Logout", "wait 0.5");
        Assert.True(Session.Shown("UIRoot/GUI/factionSelection"));
        Assert.False(PlayerPrefs.HasKey("drasania.email"));

        MapSession.SignUp("eve@x.io", "secret12", "eve", "evolved");
        // players[1] is the second account in the server state, the evolved one; its _id is what
        // CheckReferralCode accepts as a referral code.
        string eve = (string)JObject.Parse(File.ReadAllText(Path.Combine(Session.Data, "map-server.json")))["players"][1]["_id"];
        Session.Run("call Managers/wwwManager WWWManager.CheckReferralCode nosuchcode", "wait 0.5");
        Assert.Equal("The referral code you entered is invalid.", MapSession.Label("UIRoot/GUI/messageBox/label"));
        // A valid code starts the tutorial in the referrer's faction, Evolved, although the
        // logged-out player had signed up as human.
        Session.Run("call UIRoot/GUI/messageBox MessageBox.OnOK", "call Managers/wwwManager WWWManager.CheckReferralCode " + eve, "wait 0.5");
        Assert.Equal(GameMode.Tutorial, MapSession.GameManager.GameMode);
        Assert.Equal(Faction.Evolved, MapSession.GameManager.PlayerData.Faction);
    }

    [Fact]
    public void ATrackingMessageFromAnotherPlayerAsksForTheirDetailsAndTheOwnEchoIsIgnored()
    {
        InGame(Login("ann@x.io"), "ann");
        // UpdatePlayerData takes a JSON array whose first element is the tracking data, followed
        // by "1" and "track_x". A message carrying the player's own id requests no details, while
        // another id requests api/user/details for that id.
        string me = MapSession.GameManager.PlayerData.ID;
        PubnubTrackingData own = new PubnubTrackingData { id = me, lat = 46.07f, lon = 11.12f };
        PubnubTrackingData other = new PubnubTrackingData { id = "bob1", lat = 46.071f, lon = 11.121f };
        string output = Session.Call(() => Managers.PubnubManager.UpdatePlayerData("[" + own.ToJSONString() + ",\"1\",\"track_x\"]"));
        Assert.DoesNotContain("user/details", output);
        output = Session.Call(() => Managers.PubnubManager.UpdatePlayerData("[" + other.ToJSONString() + ",\"1\",\"track_x\"]"));
        Assert.Contains("api/user/details?ids=bob1", output);
    }

    /// <summary>Another client's message on the prepared world's territory channel of KIND (track or area).</summary>
    static string Territory(string kind, string json)
    {
        // The channel name is the kind followed by "_1202213311101000", and the JSON is the rest
        // of the publish command.
        return "publish " + kind + "_1202213311101000 " + json;
    }

    static string Track(string id, string lat, string lon, string more = "")
    {
        // lat, lon and rotation are sent as JSON strings; more is spliced raw before the closing
        // brace, so it must begin with a comma.
        return Territory("track", "{\"id\":\"" + id + "\",\"lat\":\"" + lat + "\",\"lon\":\"" + lon + "\",\"rotation\":\"90\"" + more + "}");
    }

    [Fact]
    public void TrackingPublishesTheOwnPositionAndShowsAnotherPlayerMovingUntilSilentFor20Seconds()
    {
        MapWorld.Start();
        // After one second, the player's own position is published URL-encoded on the track
        // channel. The first message from p-bob requests that player's details and creates an icon
        // named p-bob under mapGrid.
        string output = Session.Run("wait 1", Track("p-bob", "46.070134", "11.120567"), "wait 0.5");
        Assert.Contains("/publish/pub-key/sub-key/0/track_1202213311101000/0/%7B%22id%22%3A%22p-ann%22", output);
        Assert.Contains("api/user/details?ids=p-bob", output);
        PlayerGameIcon bob = GameObject.Find("UIRoot/GUI/mapGrid/p-bob").GetComponent<PlayerGameIcon>();
        Assert.Equal("bob", bob.PlayerData.nickName);

        Vector3 before = bob.transform.position;
        // The second position is followed by a publish to the channel named p-bob.
        // ReportedPosition becomes the map point of the new location, and GeoLocation takes
        // longitude before latitude. After 2 seconds the icon must have covered over nine tenths
        // of its former distance to that point.
        output = Session.Run(Track("p-bob", "46.0702", "11.1208"), "wait 2");
        Assert.Contains("/publish/pub-key/sub-key/0/p-bob/0/", output);
        Assert.Equal(Managers.Game.Map[new GeoLocation(11.1208f, 46.0702f)], bob.ReportedPosition);
        Assert.True((bob.transform.position - bob.ReportedPosition).magnitude < (before - bob.ReportedPosition).magnitude / 10);
        // The waits run in order: 17 more seconds, 19 after the last message, still show the icon,
        // and 2 more, 21 seconds, hide it.
        bool[] shown = new[] { 17, 2 }.Select(seconds => { Session.Run("wait " + seconds); return Session.Shown("UIRoot/GUI/mapGrid/p-bob"); }).ToArray();
        Assert.Equal(new[] { true, false }, shown);
    }

    [Fact]
    public void AnotherPlayersBusyDroneIsShownInItsFactionUntilSilentFor20Seconds()
    {
        MapWorld.Start();
        // The drone flag and the evolved faction make the icon a Drone using its evolved material;
        // after 21 silent seconds it is hidden.
        Session.Run(Track("p-bob", "46.0701", "11.1203", ",\"drone\":\"1\",\"faction\":\"evolved\""), "wait 0.5");
        Drone drone = GameObject.Find("UIRoot/GUI/mapGrid/p-bob").GetComponent<Drone>();
        Assert.Same(drone.evolvedDroneMaterial, drone.renderer.sharedMaterial);
        Session.Run("wait 21");
        Assert.False(Session.Shown("UIRoot/GUI/mapGrid/p-bob"));
    }

    [Fact]
    public void ActivityMessagesRecolourClaimedAreasFetchNewOrUpgradedBuildingsAndOwnerMessagesAreShown()
    {
        const string Next = "1202213311101000321";
        // The saved prefs claim MapWorld.Own for the player, so the owner channel published to
        // below belongs to this player.
        MapWorld.Start(prefs: "{\"ints\":{\"drasania.claimedAreaId\":1},\"strings\":{\"drasania.email\":\"ann@x.io\",\"drasania.password\":\"secret12\",\"drasania.claimedAreaId[0]\":\"" + MapWorld.Own + "\"}}");
        Session.Run(Territory("area", "{\"userId\":\"p-bob\",\"areaId\":\"" + MapWorld.Free + "\",\"faction\":\"evolved\",\"nickName\":\"bob\",\"activityType\":\"claim\"}"),
            Territory("area", "{\"userId\":\"p-eve\",\"areaId\":\"" + Next + "\",\"faction\":\"human\",\"nickName\":\"eve\",\"activityType\":\"claim\"}"));
        // Each claim message sets the area's owner faction from its faction field, Evolved for
        // MapWorld.Free and Human for Next, and records the claimer's nickname.
        Assert.Equal(new Faction?[] { Faction.Evolved, Faction.Human }, new[] { MapWorld.Free, Next }.Select(a => Managers.Game.GetArea(a).ownerFaction));
        Assert.Equal("bob", Managers.Game.GetArea(MapWorld.Free).ownerNickName);

        JObject state = MapWorld.State();
        // The new structure is a copy of the first saved structure with a new _id and areaId. It
        // is written to the server file before the message is published, so the fetch that
        // structureAdded triggers can find it.
        JObject added = (JObject)state["structures"][0].DeepClone();
        added["properties"]["_id"] = "st-bob";
        added["properties"]["areaId"] = MapWorld.Enemy;
        ((JArray)state["structures"]).Add(added);
        File.WriteAllText(Path.Combine(Session.Data, "map-server.json"), state.ToString());
        // structureAdded fetches api/buildings/<area>/<id> and adds the building to that area's
        // points of interest. The updatePoi message carries no areaId, yet its fetch is asserted
        // under MapWorld.Enemy.
        string output = Session.Run(Territory("area", "{\"buildingId\":\"st-bob\",\"areaId\":\"" + MapWorld.Enemy + "\",\"playerId\":\"p-bob\",\"activityType\":\"structureAdded\"}"),
            Territory("area", "{\"buildingId\":\"poi-cafe\",\"activityType\":\"updatePoi\"}"), "wait 0.5");
        Assert.Contains("api/buildings/" + MapWorld.Enemy + "/st-bob", output);
        Assert.Contains(Managers.Game.GetArea(MapWorld.Enemy).PointsOfInterest, b => b.id == "st-bob");
        Assert.Contains("api/buildings/" + MapWorld.Enemy + "/poi-cafe", output);

        // A message on the player's own area_owner_ channel is shown in the message box; the label
        // begins with the message in JSON array form.
        Session.Run("publish area_owner_" + MapWorld.Own + " \"Your area is under attack\"", "wait 0.2");
        Assert.StartsWith("[\"Your area is under attack\"", MapSession.Label("UIRoot/GUI/messageBox/label"));
    }

    [Fact]
    public void TheOwnersBlockToldByPubNubStopsTheRaidersBar()
    {
        MapWorld.Start();
        // Moves the player into the enemy area, taps it and presses the right popup button, which
        // the following checks treat as a raid under way.
        Session.Run("location " + MapWorld.EnemyPlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5",
            "call UIRoot/GUI/popupMenu/BottomRightAnchor/popupButtonsPrefabRight(Clone) PopupButton.OnClick", "wait 1");
        // A block status naming the player as raider hides the raid bar and clears isBeingRaided.
        // It requests the raider's details, never calls api/area/finishRaid and shows no message
        // box.
        string output = Session.Run(Territory("area", "{\"raiderId\":\"p-ann\",\"areaId\":\"" + MapWorld.Enemy + "\",\"status\":\"block\",\"resources\":{\"coin\":\"1\",\"energy\":\"1\"},\"activityType\":\"raid\"}"), "wait 0.5");
        Assert.False(Session.Shown("UIRoot/GUI/raidBarGameObject"));
        Assert.False(Managers.Game.GetArea(MapWorld.Enemy).raidData.isBeingRaided);
        Assert.Contains("api/user/details?ids=p-ann", output);
        Assert.DoesNotContain("api/area/finishRaid", output);
        Assert.False(Session.Shown("UIRoot/GUI/messageBox"));
    }
}
