using System.Linq;
using DrasaNia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MapActionTests
{
    const string Left = "call UIRoot/GUI/popupMenu/BottomLeftAnchor/popupButtonsPrefabLeft(Clone) PopupButton.OnClick";
    const string Right = "call UIRoot/GUI/popupMenu/BottomRightAnchor/popupButtonsPrefabRight(Clone) PopupButton.OnClick";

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

    static string Notice()
    {
        return MapSession.Label("UIRoot/GUI/messageNotification");
    }

    [Fact]
    public void ClaimingAFreeAreaMakesItThePlayersForPower()
    {
        MapWorld.Start();
        string output = Session.Run("location " + MapWorld.FreePlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.FreePlace, "wait 0.5", Right, "wait 1");
        Assert.Contains("api/area/claim/" + MapWorld.Free, output);
        Assert.Equal("THE AREA HAS BEEN CLAIMED!", Notice());
        Assert.Equal(new[] { MapWorld.Free }, MapSession.GameManager.ClaimedAreaIDs);
        Assert.Equal("ann", Managers.Game.GetArea(MapWorld.Free).ownerNickName);
        Assert.Equal("40", MapSession.Label("UIRoot/GUI/powerBar/valueLabel"));
        Assert.Equal("p-ann", (string)MapWorld.State()["areas"][2]["_owner"]);

        output = Session.Call(() => Managers.WWWManager.ClaimArea(MapWorld.Enemy));
        Assert.Contains("This area is already claimed", output);
        output = Session.Call(() => Managers.WWWManager.ClaimArea("9"));
        Assert.Contains("{\"success\":false,\"error\":\"Area not found\"}", output);
    }

    [Fact]
    public void HarvestingAPoiAndTheOwnBaseMovesTheirStockToThePlayer()
    {
        Press("PointOfInterestBusStop", Left);
        Assert.Equal("0 COINS AND 3 ENERGY HAS BEEN HARVESTED.", Notice());
        Assert.Equal("15", MapSession.Label("UIRoot/GUI/energyBar/valueLabel"));
        Assert.Equal(0, (int)MapWorld.State()["pois"][2]["properties"]["resources"]["energy"]);

        Session.Run("tap Managers/game/gridOverlay " + MapSession.Location, "wait 0.5", Left, "wait 1");
        Assert.Equal("40 COINS AND 25 ENERGY HAVE BEEN TRANSFERED FROM BASE.", Notice());
        Assert.Equal(new[] { "70", "40" }, new[] { "coinsBar", "energyBar" }.Select(b => MapSession.Label("UIRoot/GUI/" + b + "/valueLabel")));
        Assert.Equal(0, Managers.Game.GetArea(MapWorld.Own).coins);

        string output = Session.Call(() => Managers.WWWManager.HarvestPOI(MapWorld.Own, "nothing", false));
        Assert.Equal("Building not found", MapSession.Label("UIRoot/GUI/messageBox/label"));
    }

    [Fact]
    public void TransferringToABankMovesWhatThePlayerCarriesIntoTheDeposit()
    {
        Press("PointOfInterestBank", Right);
        Assert.Equal("30 COINS & 12 ENERGY POINTS HAVE BEEN TRANFERED TO BANK.", Notice());
        Assert.Equal("0", MapSession.Label("UIRoot/GUI/coinsBar/valueLabel"));
        Assert.Equal(90, MapSession.GameManager.BanksWithPlayerMoney.Single().coin);
        Assert.Equal(90, (int)MapWorld.State()["deposits"][0]["coin"]);
        Session.Call(() => Managers.GUIManager.UpdateHud());
        Assert.Equal("poi-bank: 90 coins, 16 energy", MapSession.Label("UIRoot/GUI/bankPanel/label"));
    }

    [Fact]
    public void ARaidTicksTakesTheStockAndFinishingItPaysTheRaider()
    {
        MapWorld.Start();
        string output = Session.Run("location " + MapWorld.EnemyPlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5", Right, "wait 1");
        Assert.Contains("api/area/tickRaid/", output);
        Assert.Equal("THE RAID HAS STARTED AT A RATE OF 1 COINS AND 1 ENERGY PER MINUTE.", Notice());
        Assert.True(Session.Shown("UIRoot/GUI/raidBarGameObject"));
        Assert.True(Managers.Game.GetArea(MapWorld.Enemy).raidData.isBeingRaided);

        Session.Run("wait 30", "call UIRoot/GUI GUIManager.HidePopupIfPossible", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5");
        Assert.Equal(new[] { "FINISH RAID" }, MapWorld.PopupButtons());
        Session.Run(Right, "wait 1");
        Assert.Equal("RAID FINISHED! 2 COINS AND 2 ENERGY POINTS HAVE BEEN TRANSFERRED.", Notice());
        Assert.False(Session.Shown("UIRoot/GUI/raidBarGameObject"));
        Assert.Equal(32, (int)Me()["resources"]["coin"]);
        Assert.Equal(16, (int)MapWorld.State()["areas"][1]["resources"]["coin"]);
    }

    [Fact]
    public void LeavingTheRaidedAreaForTenSecondsEndsTheRaid()
    {
        MapWorld.Start();
        Session.Run("location " + MapWorld.EnemyPlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5", Right, "wait 1");
        string output = Session.Run("location " + MapSession.Location, "wait 5");
        Assert.EndsWith("s", MapSession.Label("UIRoot/GUI/raidBarGameObject/raidLabel"));
        output = Session.Run("wait 6");
        Assert.Contains("api/area/finishRaid/" + MapWorld.Enemy, output);
        Assert.False(Session.Shown("UIRoot/GUI/raidBarGameObject"));
    }

    [Fact]
    public void BuildingOffersWhatThePrerequisitesAllowAndTakesASlot()
    {
        MapWorld.Start();
        Session.Run("tap Managers/game/gridOverlay " + MapSession.Location, "wait 0.5", Right, "wait 0.5");
        bool[] enabled = Managers.GUIManager.poiSelectionPanel.children.Select(c => c.button.isEnabled).ToArray();
        Assert.Equal(new[] { true, true, false, true }, enabled);

        string output = Session.Run("call UIRoot/GUI/poiSelectionPanel/children1 POIGridItem.OnClick", "wait 1");
        Assert.Contains("api/buildings/create/" + MapWorld.Own + "/cryptominer", output);
        Assert.Equal(1, Managers.Game.GetArea(MapWorld.Own).slotsLeft);
        Assert.Contains(Managers.Game.GetArea(MapWorld.Own).PointsOfInterest, p => p is StructureData s && s.category == StructureCategory.CryptoMiner);
        Assert.Equal(2, MapWorld.State()["structures"].Count());

        Session.Call(() => Managers.WWWManager.AddSTRUCTURE(StructureCategory.Vault, 0, 0, Managers.Game.GetArea(MapWorld.Own)));
        output = Session.Call(() => Managers.WWWManager.AddSTRUCTURE(StructureCategory.Vault, 0, 0, Managers.Game.GetArea(MapWorld.Own)));
        Assert.Contains("No free slot in this area", output);
    }
}
