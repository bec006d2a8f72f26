/*
 * Plays the location map game against a local server whose whole state is kept as a JSON file, and
 * checks each map action end to end. MapWorld.Start loads a prepared world; taps on the grid
 * overlay or on map icons open a popup, and the Left, Right and Upgrade constants press its
 * buttons. Results are checked three ways: the request paths in the run log, the notification and
 * HUD labels, and the server state read back through MapWorld.State. Server edits that state
 * directly to stand in for other players or elapsed time, and direct WWWManager calls test the
 * server's error replies.
 */
using System;
using System.IO;
using System.Linq;
using DrasaNia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MapActionTests
{
    /// <summary>
    /// Paths of the popup's bottom-left, bottom-right and top-left buttons; which action each one
    /// stands for depends on the popup that is open.
    /// </summary>
    const string Left = "call UIRoot/GUI/popupMenu/BottomLeftAnchor/popupButtonsPrefabLeft(Clone) PopupButton.OnClick";
    const string Right = "call UIRoot/GUI/popupMenu/BottomRightAnchor/popupButtonsPrefabRight(Clone) PopupButton.OnClick";
    const string Upgrade = "call UIRoot/GUI/popupMenu/TopLeftAnchor/popupButtonsPrefabLeft(Clone) PopupButton.OnClick";

    /// <summary>
    /// The signed-in player is the first entry in the server state's players array.
    /// </summary>
    static JObject Me()
    {
        return (JObject)MapWorld.State()["players"][0];
    }

    /// <summary>Starts on the prepared world, taps the icon and presses a button of its popup.</summary>
    static void Press(string icon, string button)
    {
        MapWorld.Start();
        Session.Run("call Managers/game/mapIconRoot/" + icon + "(Clone) PointOfInterest.OnClick", "wait 0.5", button, "wait 1");
    }

    /// <summary>Changes the server's stored state, as other clients' calls or the server's own time would.</summary>
    static void Server(Action<JObject> change)
    {
        // Reads the full state, lets the caller change it in place, then writes it back whole to
        // map-server.json under Session.Data; the game sees the change only in its later requests.
        JObject state = MapWorld.State();
        change(state);
        File.WriteAllText(Path.Combine(Session.Data, "map-server.json"), state.ToString());
    }

    static string Notice()
    {
        return MapSession.Label("UIRoot/GUI/messageNotification");
    }

    [Fact]
    public void ClaimingAFreeAreaMakesItThePlayersForPowerAndABuildingPlace()
    {
        MapWorld.Start();
        // The location is moved onto the free area first, since it can only be claimed while the
        // player stands in it.
        string output = Session.Run("location " + MapWorld.FreePlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.FreePlace, "wait 0.5", Right, "wait 1");
        Assert.Contains("api/area/claim/" + MapWorld.Free, output);
        Assert.Equal("THE AREA HAS BEEN CLAIMED!", Notice());
        Assert.Equal(new[] { MapWorld.Free }, MapSession.GameManager.ClaimedAreaIDs);
        Assert.Equal("ann", Managers.Game.GetArea(MapWorld.Free).ownerNickName);
        Assert.Equal("40", MapSession.Label("UIRoot/GUI/hud/powerBar/valueLabel"));
        // The server keeps the claim as the player's id in the third area's _owner field.
        Assert.Equal("p-ann", (string)MapWorld.State()["areas"][2]["_owner"]);

        // Removing all structures from the server state makes room to build on the newly claimed
        // area.
        Server(state => state.Remove("structures"));
        Session.Run("call UIRoot/GUI GUIManager.HidePopupIfPossible", "tap Managers/game/gridOverlay " + MapWorld.FreePlace, "wait 0.5", Right, "wait 0.5",
            "call UIRoot/GUI/poiSelectionPanel/children0 POIGridItem.OnClick", "wait 1");
        // Building the solar panel costs 20 of the player's coins, shown on the HUD right after.
        Assert.Equal("20", MapSession.Label("UIRoot/GUI/hud/coinsBar/valueLabel"));
        Assert.Contains(Managers.Game.GetArea(MapWorld.Free).PointsOfInterest, p => p is StructureData s && s.category == StructureCategory.SolarPanel);
        Assert.Equal(MapWorld.Free, (string)MapWorld.State()["structures"].Single()["properties"]["areaId"]);

        // Claiming an area that has an owner, and an area id that does not exist, each return the
        // server's error reply, which the log shows.
        output = Session.Call(() => Managers.WWWManager.ClaimArea(MapWorld.Enemy));
        Assert.Contains("This area is already claimed", output);
        output = Session.Call(() => Managers.WWWManager.ClaimArea("9"));
        Assert.Contains("{\"success\":false,\"error\":\"Area not found\"}", output);
    }

    [Fact]
    public void HarvestingAPoiAStructureAndTheOwnBaseMovesTheirStockToThePlayer()
    {
        Press("PointOfInterestBusStop", Left);
        // The bus stop held 3 energy: it moves to the player, taking the HUD from 12 to 15, and
        // the server sets the POI's energy to 0.
        Assert.Equal("0 COINS AND 3 ENERGY HAS BEEN HARVESTED.", Notice());
        Assert.Equal("15", MapSession.Label("UIRoot/GUI/hud/energyBar/valueLabel"));
        Assert.Equal(0, (int)MapWorld.State()["pois"][2]["properties"]["resources"]["energy"]);

        Session.Run("tap Managers/game/gridOverlay " + MapSession.Location, "wait 0.5", Left, "wait 1");
        // Tapping the player's own location opens the own base, whose left button moves its 40
        // coins and 25 energy to the player: 30 to 70 coins and 15 to 40 energy, leaving the area
        // at 0 coins.
        Assert.Equal("40 COINS AND 25 ENERGY HAVE BEEN TRANSFERED FROM BASE.", Notice());
        Assert.Equal(new[] { "70", "40" }, new[] { "coinsBar", "energyBar" }.Select(b => MapSession.Label("UIRoot/GUI/hud/" + b + "/valueLabel")));
        Assert.Equal(0, Managers.Game.GetArea(MapWorld.Own).coins);

        Session.Run("call Managers/game/mapIconRoot/StructureSolarPanel(Clone) Structure.OnClick", "wait 0.5", Left, "wait 1");
        Assert.Equal("0 COINS AND 6 ENERGY HAS BEEN HARVESTED.", Notice());

        // An unknown building id makes the server answer with an error, which shows in the message
        // box.
        string output = Session.Call(() => Managers.WWWManager.HarvestPOI(MapWorld.Own, "nothing", false));
        Assert.Equal("Building not found", MapSession.Label("UIRoot/GUI/messageBox/label"));
    }

    [Fact]
    public void TransferringToABankMovesWhatThePlayerCarriesIntoTheDepositAndOutOfTheTotalsTheUpgradeOffers()
    {
        Press("PointOfInterestBank", Right);
        // All that the player carries, 30 coins and 12 energy, goes into the bank deposit, which
        // reaches 90 coins and 16 energy.
        Assert.Equal("30 COINS & 12 ENERGY POINTS HAVE BEEN TRANFERED TO BANK.", Notice());
        Assert.Equal("0", MapSession.Label("UIRoot/GUI/hud/coinsBar/valueLabel"));
        Assert.Equal(90, MapSession.GameManager.BanksWithPlayerMoney.Single().coin);
        Assert.Equal(90, (int)MapWorld.State()["deposits"][0]["coin"]);
        // UpdateHud has to run before the bank panel label shows the new deposit.
        Session.Call(() => Managers.GUIManager.UpdateHud());
        Assert.Equal("poi-bank: 90 coins, 16 energy", MapSession.Label("UIRoot/GUI/bankPanel/label"));
        Assert.Equal(new[] { 0, 0 }, new[] { MapSession.GameManager.PlayerData.totalCoins, MapSession.GameManager.PlayerData.totalEnergy });

        Session.Run("call UIRoot/GUI GUIManager.HidePopupIfPossible", "tap Managers/game/gridOverlay " + MapSession.Location, "wait 0.5", Left, "wait 1",
            "call UIRoot/GUI GUIManager.HidePopupIfPossible", "call Managers/game/mapIconRoot/PointOfInterestBusStop(Clone) PointOfInterest.OnClick", "wait 0.5", Upgrade, "wait 0.5",
            "call UIRoot/GUI/upgradePopupBoxes/coinsSlider UISlider.set_value 1", "call UIRoot/GUI/upgradePopupBoxes UpgradePopupBoxes.confirmUpgrade", "wait 1");
        // Moving the coin slider to 1 puts all 40 coins brought from the base into the bus stop's
        // upgrade, and no energy.
        Assert.Equal("40 COINS AND 0 ENERGY HAS BEEN TRANSFERED TO THE BUILDING.", Notice());
    }

    [Fact]
    public void ARaidTicksTakesTheStockAndFinishingItPaysTheRaider()
    {
        MapWorld.Start();
        // The player has to stand in the enemy area; the raid then starts and its first tick is
        // requested at once.
        string output = Session.Run("location " + MapWorld.EnemyPlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5", Right, "wait 1");
        Assert.Contains("api/area/tickRaid/", output);
        Assert.Equal("THE RAID HAS STARTED AT A RATE OF 1 COINS AND 1 ENERGY PER MINUTE.", Notice());
        Assert.True(Session.Shown("UIRoot/GUI/raidBarGameObject"));
        Assert.True(Managers.Game.GetArea(MapWorld.Enemy).raidData.isBeingRaided);
        // 25 minutes to take the 25 coins at 1 a minute: the bar starts full and the clock below 25:00.
        Assert.StartsWith("24:5", MapSession.Label("UIRoot/GUI/raidBarGameObject/raidLabel"));
        // The raid bar starts nearly full, its background width between 290 and 300.
        Assert.InRange(Managers.GUIManager.raidBarGameObject.GetComponent<RaidBar>().backgroundBarSprite.width, 290, 300);

        Session.Run("wait 30", "call UIRoot/GUI GUIManager.HidePopupIfPossible", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5");
        // During a running raid the enemy area's popup offers only FINISH RAID.
        Assert.Equal(new[] { "FINISH RAID" }, MapWorld.PopupButtons());
        Session.Run(Right, "wait 1");
        // After 30 seconds the raid has taken 2 coins and 2 energy: the player reaches 32 coins
        // and the area drops to 16.
        Assert.Equal("RAID FINISHED! 2 COINS AND 2 ENERGY POINTS HAVE BEEN TRANSFERRED.", Notice());
        Assert.False(Session.Shown("UIRoot/GUI/raidBarGameObject"));
        Assert.False(Session.Shown("UIRoot/GUI/messageBox"));
        Assert.Equal(32, (int)Me()["resources"]["coin"]);
        Assert.Equal(16, (int)MapWorld.State()["areas"][1]["resources"]["coin"]);
    }

    [Fact]
    public void LeavingTheRaidedAreaForTenSecondsEndsTheRaid()
    {
        MapWorld.Start();
        Session.Run("location " + MapWorld.EnemyPlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5", Right, "wait 1");
        // Moving back to the player's own location starts a countdown in seconds on the raid
        // label; eleven seconds away is enough for the game to request finishRaid.
        string output = Session.Run("location " + MapSession.Location, "wait 5");
        Assert.EndsWith("s", MapSession.Label("UIRoot/GUI/raidBarGameObject/raidLabel"));
        output = Session.Run("wait 6");
        Assert.Contains("api/area/finishRaid/" + MapWorld.Enemy, output);
        Assert.False(Session.Shown("UIRoot/GUI/raidBarGameObject"));
    }

    [Fact]
    public void BuildingOffersWhatThePrerequisitesAllowAndTakesASlotAndItsPrice()
    {
        MapWorld.Start();
        Session.Run("tap Managers/game/gridOverlay " + MapSession.Location, "wait 0.5", Right, "wait 0.5");
        bool[] enabled = Managers.GUIManager.poiSelectionPanel.children.Select(c => c.button.isEnabled).ToArray();
        // The four build choices in order; the third, the vault, stays off until its prerequisites
        // stand in the area.
        Assert.Equal(new[] { true, true, false, true }, enabled);

        string output = Session.Run("call UIRoot/GUI/poiSelectionPanel/children1 POIGridItem.OnClick", "wait 1");
        Assert.Contains("api/buildings/create/" + MapWorld.Own + "/cryptominer", output);
        // Building the crypto miner leaves the player 10 coins and 7 energy and the area one free
        // slot, with two structures on the server.
        Assert.Equal(new[] { "10", "7" }, new[] { "coinsBar", "energyBar" }.Select(b => MapSession.Label("UIRoot/GUI/hud/" + b + "/valueLabel")));
        Assert.Equal(1, Managers.Game.GetArea(MapWorld.Own).slotsLeft);
        Assert.Contains(Managers.Game.GetArea(MapWorld.Own).PointsOfInterest, p => p is StructureData s && s.category == StructureCategory.CryptoMiner);
        Assert.Equal(2, MapWorld.State()["structures"].Count());

        // The vault fails on price, then one solar panel fills the last slot, so a second one is
        // turned down for lack of a free slot.
        output = Session.Call(() => Managers.WWWManager.AddSTRUCTURE(StructureCategory.Vault, 0, 0, Managers.Game.GetArea(MapWorld.Own)));
        Assert.Contains("{\"success\":false,\"error\":\"You do not carry that much\"}", output);
        Session.Call(() => Managers.WWWManager.AddSTRUCTURE(StructureCategory.SolarPanel, 0, 0, Managers.Game.GetArea(MapWorld.Own)));
        output = Session.Call(() => Managers.WWWManager.AddSTRUCTURE(StructureCategory.SolarPanel, 0, 0, Managers.Game.GetArea(MapWorld.Own)));
        Assert.Contains("No free slot in this area", output);
    }

    [Fact]
    public void TwoOfOnePrerequisiteDoNotStandInForAnotherThatIsMissing()
    {
        MapWorld.Start();
        // Both the current and total resources are set to 100 coins and 50 energy, and
        // UpdatePlayerData loads them, so price cannot be why the vault stays off.
        Server(state => state["players"][0]["resourcesTotal"] = state["players"][0]["resources"] = new JObject { ["coin"] = 100, ["energy"] = 50 });
        Session.Call(() => Managers.WWWManager.UpdatePlayerData());
        Session.Call(() => Managers.WWWManager.AddSTRUCTURE(StructureCategory.SolarPanel, 0, 0, Managers.Game.GetArea(MapWorld.Own)));
        Session.Run("tap Managers/game/gridOverlay " + MapSession.Location, "wait 0.5", Right, "wait 0.5");
        // The vault needs a solar panel and a crypto miner: two solar panels are not enough.
        bool[] enabled = Managers.GUIManager.poiSelectionPanel.children.Select(c => c.button.isEnabled).ToArray();
        Assert.Equal(new[] { true, true, false, true }, enabled);
    }

    [Fact]
    public void ARaidOnAnOwnAreaToldByPubNubIsBlockedFromTheAreasPopup()
    {
        MapWorld.Start();
        // The stored raid by another player on the own area is what blockRaid ends and reports: 8
        // coins and 4 energy taken.
        Server(state => state["raids"] = new JArray(new JObject { ["_id"] = "raid-bob", ["areaId"] = MapWorld.Own, ["raiderId"] = "p-bob",
            ["raidRate"] = new JObject { ["coin"] = 4, ["energy"] = 2 }, ["resourceStolen"] = new JObject { ["coin"] = 8, ["energy"] = 4 } }));
        // The published start message on the area's channel marks the own area as raided, so its
        // popup offers BLOCK RAID next to HARVEST.
        Session.Run("publish area_1202213311101000 {\"raiderId\":\"p-bob\",\"areaId\":\"" + MapWorld.Own + "\",\"status\":\"start\",\"resources\":{\"coin\":\"4\",\"energy\":\"2\"},\"activityType\":\"raid\"}",
            "tap Managers/game/gridOverlay " + MapSession.Location, "wait 0.5");
        Assert.Equal(new[] { "BLOCK RAID", "HARVEST" }, MapWorld.PopupButtons());

        string output = Session.Run(Right, "wait 1");
        Assert.Contains("api/area/blockRaid/" + MapWorld.Own, output);
        Assert.Equal("YOU BLOCKED THE RAID! RAID FINISHED! 8 COINS AND 4 ENERGY POINTS WERE STOLEN.", Notice());
        Assert.False(Managers.Game.GetArea(MapWorld.Own).raidData.isBeingRaided);
        Assert.Equal("blocked", (string)MapWorld.State()["raids"][0]["status"]);

        // Blocking again finds no raid, and the server's error shows in the message box.
        Session.Call(() => Managers.WWWManager.BlockRaid(MapWorld.Own));
        Assert.Equal("No raid on this area", MapSession.Label("UIRoot/GUI/messageBox/label"));
    }

    [Fact]
    public void ResumingTheAppAsksForTheRaidAndClosesTheBarOfOneThatEnded()
    {
        MapWorld.Start();
        Session.Run("location " + MapWorld.EnemyPlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5", Right, "wait 1", "pause");
        // The id of the raid just started is what the app must ask for on resume.
        string raid = (string)MapWorld.State()["raids"][0]["_id"];
        string output = Session.Run("resume", "wait 0.5");
        Assert.Contains("api/area/getRaidById/" + raid, output);
        Assert.True(Session.Shown("UIRoot/GUI/raidBarGameObject"));

        // The raid's end time is set in the past with 3 coins and 1 energy taken, so the next
        // resume finds it over, closes the bar and reports the earnings.
        Server(state => { state["raids"][0]["attackEnd"] = "2026-01-01T00:00:00Z"; state["raids"][0]["resourceStolen"] = new JObject { ["coin"] = 3, ["energy"] = 1 }; });
        Session.Run("pause", "resume", "wait 0.5");
        Assert.False(Session.Shown("UIRoot/GUI/raidBarGameObject"));
        Assert.Equal("You earned 3 coins and 1 energy from your last raid", MapSession.Label("UIRoot/GUI/messageBox/label"));
    }

    [Fact]
    public void TheUpgradePopupsSlidersPayIntoTheBuildingInPartsAndARunningUpgradeShowsItsCountdown()
    {
        const string Popup = "UIRoot/GUI/upgradePopupBoxes";
        MapWorld.Start();
        // Current and total resources are both set to 100 coins and 50 energy so the upgrade can
        // be paid.
        Server(state => state["players"][0]["resourcesTotal"] = state["players"][0]["resources"] = new JObject { ["coin"] = 100, ["energy"] = 50 });
        Session.Call(() => Managers.WWWManager.UpdatePlayerData());
        Session.Run("call Managers/game/mapIconRoot/PointOfInterestBusStop(Clone) PointOfInterest.OnClick", "wait 0.5", Upgrade, "wait 0.5",
            "call " + Popup + "/coinsSlider UISlider.set_value 0.5");
        // Half of the 45-coin price is 22.5, shown as 22; the second confirm pays the other 23, so
        // the player goes from 100 to 55 coins and from 50 to 30 energy and the stop reaches level
        // 2.
        Assert.Equal("22 / 45", MapSession.Label(Popup + "/CryptocoinsValueLabel"));
        Session.Run("call " + Popup + " UpgradePopupBoxes.confirmUpgrade", "wait 1", "call UIRoot/GUI GUIManager.HidePopupIfPossible",
            "call Managers/game/mapIconRoot/PointOfInterestBusStop(Clone) PointOfInterest.OnClick", "wait 0.5", Upgrade, "wait 0.5");

        string output = Session.Run("call " + Popup + "/coinsSlider UISlider.set_value 1", "call " + Popup + "/energySlider UISlider.set_value 1",
            "call " + Popup + " UpgradePopupBoxes.confirmUpgrade", "wait 1");
        Assert.Contains("api/buildings/upgrade/" + MapWorld.Own + "/poi-bus", output);
        Assert.Equal("23 COINS AND 20 ENERGY HAS BEEN TRANSFERED TO THE BUILDING. YOU UPGRADED THE BUILDING TO LEVEL 2", Notice());
        Assert.Equal(2, (int)MapWorld.State()["pois"][2]["properties"]["upgradeLevel"]);
        Assert.Equal(new[] { 55, 30 }, new[] { MapSession.GameManager.PlayerData.totalCoins, MapSession.GameManager.PlayerData.totalEnergy });

        Session.Run("call UIRoot/GUI GUIManager.HidePopupIfPossible", "call Managers/game/mapIconRoot/PointOfInterestBusStop(Clone) PointOfInterest.OnClick", "wait 0.5", Upgrade, "wait 1.5");
        Assert.Equal("This Bus Stop is upgrading to level 3", MapSession.Label(Popup + "/title"));
        // Opening the upgrade popup again shows the running upgrade to level 3 with its countdown,
        // about thirty seconds at this point.
        Assert.StartsWith("00 : 00 : 29 : 5", MapSession.Label(Popup + "/timerValue"));
    }

    [Fact]
    public void ADroneFliesToADistantOwnPoiHarvestsItAndComesBackAndIsBusyMeanwhile()
    {
        const string Bus = "call Managers/game/mapIconRoot/PointOfInterestBusStop(Clone) PointOfInterest.OnClick";
        MapWorld.Start();
        // From the enemy area the own bus stop is too far for a direct harvest, so its popup
        // offers the drone instead.
        Session.Run("location " + MapWorld.EnemyPlace, "wait 0.5", Bus, "wait 0.5");
        Assert.Equal(new[] { "HARVEST WITH DRONE", "INFO" }, MapWorld.PopupButtons());

        string output = Session.Run(Left, "wait 1", Bus, "wait 0.5", Left, "wait 0.5");
        // The second drone order while the first is flying makes no harvest request; it only gets
        // the in-use notice, and the drone's track is published to its channel.
        Assert.DoesNotContain("api/buildings/harvest", output);
        Assert.Matches("track_1202213311101000/0/%7B%22id%22%3A%22p-ann%22\\S*%22drone%22%3A%221%22%2C%22faction%22%3A%22human%22", output);
        Assert.Equal("DRONE ALREADY IN USE", Notice());
        Assert.True(Managers.Game.localDrone.IsBusy);
        output = Session.Run("wait 40");
        // Within 40 seconds the drone arrives, the harvest is requested with drone=true, the 3
        // energy lifts the HUD to 15 and the drone is free and hidden again.
        Assert.Contains("api/buildings/harvest/" + MapWorld.Own + "/poi-bus?drone=true", output);
        Assert.Equal("15", MapSession.Label("UIRoot/GUI/hud/energyBar/valueLabel"));
        Assert.False(Managers.Game.localDrone.IsBusy);
        Assert.False(Session.Shown("Managers/game/localDrone"));
    }

    [Fact]
    public void DronesCarryToADistantBankAndFromADistantOwnArea()
    {
        MapWorld.Start();
        // From the enemy area the bank transfer is sent by drone too, and the deposit reaches the
        // same 90 coins as a direct transfer.
        string output = Session.Run("location " + MapWorld.EnemyPlace, "wait 0.5", "call Managers/game/mapIconRoot/PointOfInterestBank(Clone) PointOfInterest.OnClick", "wait 0.5", Right, "wait 40");
        Assert.Contains("api/buildings/transferToBank/" + MapWorld.Own + "/poi-bank?drone=true", output);
        Assert.Equal(90, (int)MapWorld.State()["deposits"][0]["coin"]);

        output = Session.Run("tap Managers/game/gridOverlay " + MapSession.Location, "wait 0.5", Left, "wait 40");
        Assert.Contains("api/area/transferResources/from/" + MapWorld.Own + "?drone=true", output);
        Assert.Equal("40 COINS AND 25 ENERGY HAVE BEEN TRANSFERED FROM BASE.", Notice());
    }

    [Fact]
    public void TheDroneIsFasterByAQuarterForEachLevelOfTransportInTheOwnAreaWhereThePlayerStands()
    {
        MapWorld.Start();
        // On the own area the drone speed is 0.125, a quarter more than the 0.1 it has in the
        // enemy area: 0.1 × 1.25 = 0.125.
        Assert.Equal(0.125f, Game.GetDroneSpeed(), 4);
        Session.Run("location " + MapWorld.EnemyPlace, "wait 0.5");
        Assert.Equal(0.1f, Game.GetDroneSpeed(), 4);
    }

    [Fact]
    public void ARaidNeedsStockInTheAreaAndEndsWhenItsTimeRunsOut()
    {
        MapWorld.Start();
        Server(state => { state["areas"][1]["resources"] = new JObject { ["coin"] = 0, ["energy"] = 0 }; state["pois"][1]["properties"]["resources"] = new JObject { ["coin"] = 0, ["energy"] = 0 }; });
        // The restart starts the player at the enemy location with the emptied stock already in
        // place.
        Session.Restart("--location", MapWorld.EnemyPlace);
        string output = Session.Run("wait 9", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5", Right, "wait 1");
        Assert.DoesNotContain("api/area/startRaid", output);
        // With no coins or energy in the area, the game sends no startRaid request and only shows
        // the notice.
        Assert.Equal("NO RESOURCES TO RAID IN THE AREA.", Notice());

        Server(state => state["areas"][1]["resources"] = new JObject { ["coin"] = 2, ["energy"] = 1 });
        // With only 2 coins and 1 energy to take, the raid is still running at 110 seconds and
        // finished by 122, ending on its own without the raider acting.
        output = Session.Run("tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5", Right, "wait 110");
        Assert.Contains("api/area/startRaid/" + MapWorld.Enemy, output);
        Assert.DoesNotContain("api/area/finishRaid", output);
        output = Session.Run("wait 12");
        Assert.Contains("api/area/finishRaid/" + MapWorld.Enemy, output);
        Assert.False(Session.Shown("UIRoot/GUI/raidBarGameObject"));
    }
}
