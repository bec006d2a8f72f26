/*
 * Builds a fixed world for the map game and checks how the game loads, draws and presents it.
 * MapWorld starts a run, then writes the server state file map-server.json and a vector tile into
 * the session's data directory; State reads that file back so tests can see what the server
 * stored. MapWorldTests cover the area grid and its cache, tile meshes, tap popups, the HUD with
 * its power refill, and camera zoom. MapWorldRulesTests check tile cover, territory ids and the
 * point-in-polygon test without a running game.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DrasaNia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The map game's world as a run prepares it: ann (human, logged in on start) stands in her own
/// area (a bank, a bus stop and a solar panel in it); bob's evolved area with a cafe is east of it.
/// </summary>
static class MapWorld
{
    /// <summary>
    /// Zoom-19 quadkeys, one digit per level; Own and Enemy are the two tiles that TileCover
    /// returns for the small box in MapWorldRulesTests. Free has no entry in the prepared areas, so
    /// it is unclaimed.
    /// </summary>
    public const string Own = "1202213311101000230", Enemy = "1202213311101000231", Free = "1202213311101000320";
    /// <summary>
    /// Latitude-then-longitude strings in the form that the location and tap commands take.
    /// </summary>
    public const string EnemyPlace = "46.070134,11.120567", FreePlace = "46.070134,11.121254";
    const string SavedLogin = "{\"strings\":{\"drasania.email\":\"ann@x.io\",\"drasania.password\":\"secret12\"}}";

    /// <summary>Starts the map game on the prepared world (and its vector tile with tiles) and waits until the grid is on the map.</summary>
    public static string Start(bool tiles = false, string prefs = SavedLogin)
    {
        // The world is written only after the run has started, because it goes into the
        // Session.Data directory.
        string output = MapSession.Start(prefs);
        Prepare(Session.Data);
        // The tile option is a start argument, so a restart is needed to pass it together with the
        // location.
        if (tiles)
            output += Session.Restart("--location", MapSession.Location, "--tiles", Path.Combine(Session.Data, "tiles"));
        return output + Session.Run("wait 9");
    }

    public static JObject State()
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(Session.Data, "map-server.json")));
    }

    /// <summary>
    /// The password hash is the hex SHA-256 of the salt followed by the password the tests log in
    /// with, which keeps it consistent with the salt field. Resources and their totals are both set
    /// to the given values under a limit of 1000; firstPosition is longitude first.
    /// </summary>
    public static JObject Player(string id, string name, string faction, int coin, int energy)
    {
        string hash = System.Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("ssecret12")));
        return JObject.FromObject(new
        {
            _id = id, email = name + "@x.io", username = name, salt = "s", passwordHash = hash, faction,
            resources = new { coin, energy }, resourcesTotal = new { coin, energy }, resourceLimit = new { coin = 1000, energy = 1000 },
            power = 90, experiencePoint = 250, level = 2, firstPosition = new[] { 11.12, 46.07 }
        });
    }

    /// <summary>
    /// A GeoJSON point feature, longitude first, used for both points of interest and structures;
    /// every building gets the same health, armour, efficiency and upgrade figures.
    /// </summary>
    public static JObject Building(string id, string area, double lon, double lat, int category, int coin, int energy)
    {
        return JObject.FromObject(new
        {
            type = "Feature", geometry = new { type = "Point", coordinates = new[] { lon, lat } },
            properties = new
            {
                _id = id, areaId = area, category, resources = new { coin, energy }, HP = 0.8, totalHP = 1, armor = 0.5, efficiency = 0.75,
                upgradeLevel = 1, upgradeTime = 30, upgradeResources = new { coin = 5, energy = 0 }, upgradeCost = new { coin = 50, energy = 20 }
            }
        });
    }

    static void Prepare(string data)
    {
        JObject solar = Building("st-solar", Own, 11.11998, 46.07013, 500, 0, 6);
        // Only the structure carries an owner; the points of interest belong to their area.
        solar["properties"]["_owner"] = "p-ann";
        // The numbers here are the ones the tests read back. For example, the own area's 40 coins
        // and 2 slots, the enemy area's 18 coins, the first player's 30 coins, 12 energy and 90
        // power, and her 60-coin bank deposit. The second deposit makes both players account
        // holders of the bank.
        JObject state = new JObject
        {
            ["players"] = new JArray(Player("p-ann", "ann", "human", 30, 12), Player("p-bob", "bob", "evolved", 0, 0)),
            ["sessions"] = new JObject(),
            ["areas"] = JArray.FromObject(new[]
            {
                new { quadkeyId = Own, _owner = "p-ann", resources = new { coin = 40, energy = 25 }, slotsLeft = 2 },
                new { quadkeyId = Enemy, _owner = "p-bob", resources = new { coin = 18, energy = 9 }, slotsLeft = 1 }
            }),
            ["pois"] = new JArray(Building("poi-bank", Own, 11.11968, 46.07013, 46, 100, 0), Building("poi-cafe", Enemy, 11.12057, 46.07013, 25, 7, 15),
                Building("poi-bus", Own, 11.12008, 46.07013, 161, 0, 3)),
            ["structures"] = new JArray(solar),
            ["deposits"] = JArray.FromObject(new[] { new { bank = "poi-bank", user = "p-ann", coin = 60, energy = 4 }, new { bank = "poi-bank", user = "p-bob", coin = 11, energy = 0 } })
        };
        File.WriteAllText(Path.Combine(data, "map-server.json"), state.ToString());
        string tile = Path.Combine(data, "tiles", "15", "17396");
        Directory.CreateDirectory(tile);
        // The tile holds two building squares (only the first has a height), a three-point road,
        // one water square and no land use. That yields the two building meshes, one road, one
        // water and no land-use mesh the tile test expects.
        File.WriteAllText(Path.Combine(tile, "11648.json"), "{\"buildings\":{\"features\":[" + Square(1, 11.1201, 46.0701, 0.0001, ",\"height\":12") + "," + Square(2, 11.1195, 46.0695, 0.00008, "") + "]},"
            + "\"roads\":{\"features\":[{\"geometry\":{\"type\":\"LineString\",\"coordinates\":[[11.119,46.07],[11.121,46.07],[11.122,46.071]]},\"properties\":{\"id\":3}}]},"
            + "\"water\":{\"features\":[" + Square(4, 11.118, 46.068, 0.0005, "") + "]},\"landuse\":{\"features\":[]}}");
    }

    static string Square(int id, double lon, double lat, double size, string more)
    {
        // Invariant culture keeps the decimal point a dot whatever the machine's locale, so the
        // JSON stays valid.
        string c(double x, double y) => "[" + x.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
        // Writes a closed ring of five points, the last repeating the first, starting at the
        // south-west corner. Square(4, 11.118, 46.068, 0.0005, "") reaches 11.1185, 46.0685. The
        // more text is spliced in after the id, so it must start with a comma.
        return "{\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[" + c(lon, lat) + "," + c(lon + size, lat) + "," + c(lon + size, lat + size) + "," + c(lon, lat + size) + "," + c(lon, lat) + "]]},\"properties\":{\"id\":" + id + more + "}}";
    }

    /// <summary>The labels of the area or building popup's buttons.</summary>
    public static string[] PopupButtons()
    {
        // Only instantiated clones count, and the labels are sorted so the comparisons do not
        // depend on creation order.
        return Object.FindObjectsOfType<PopupButton>().Where(b => b.name.EndsWith("(Clone)")).Select(b => b.GetComponentInChildren<UILabel>().text).OrderBy(t => t).ToArray();
    }
}

public class MapWorldTests
{
    /// <summary>
    /// Shorthand for the game manager all the map tests read.
    /// </summary>
    static Game Game { get { return Managers.Game; } }

    [Fact]
    public void GridLoadBuildsTheAreasSpawnsTheBuildingsNearestFirstTheCacheServesTheNextLoadAndAMoveOutOfTheBoxLoadsTheNext()
    {
        string output = MapWorld.Start();

        Assert.Contains("api/area/fetchGridByTerritory?areaIds[]=", output);
        Area own = Game.GetArea(MapWorld.Own);
        Assert.Equal(new[] { "p-ann", "ann" }, new[] { own.ownerID, own.ownerNickName });
        Assert.Equal(40, own.coins);
        Assert.Equal(Faction.Evolved, Game.GetArea(MapWorld.Enemy).ownerFaction);
        Assert.False(Game.GetArea(MapWorld.Free).Claimed);
        Mesh grid = Game.gridOverlay.GetComponent<MeshFilter>().sharedMesh;
        // Each area is drawn as one quad, so the overlay mesh has four vertices per loaded area.
        Assert.Equal(Game.GameGrid.Areas.Count() * 4, grid.vertexCount);
        Assert.Equal(new[] { "poi-bank", "poi-bus", "st-solar" }, own.PointsOfInterest.Select(p => p.id).OrderBy(id => id));
        // Only direct children of the icon root are listed. Ordinal order puts the capitalised
        // prefab names before the lowercase player base, since upper-case letters sort first.
        Assert.Equal(new[] { "PointOfInterestBank(Clone)", "PointOfInterestBusStop(Clone)", "PointOfInterestCafe(Clone)", "StructureSolarPanel(Clone)", "playerBasePrefab(Clone)" },
            Engine.Tree(Game.mapIconRoot).Skip(1).Where(g => g.transform.parent == Game.mapIconRoot.transform).Select(g => g.name).OrderBy(n => n, System.StringComparer.Ordinal));
        Assert.Equal(new[] { "ann", "bob" }, Game.BankDetails["poi-bank"].accountHolders.Select(h => h.userName));
        // Only the first player's deposit of 60 coins counts for her.
        Assert.Equal(60, MapSession.GameManager.BanksWithPlayerMoney.Single().coin);

        // A second load of the same box must be answered from the cache, with nothing missing and
        // no grid request.
        output = Session.Call(() => Managers.WWWManager.LoadBoundingBox(false));
        Assert.Matches("Territories. Found: [0-9]+. Missing: 0", output);
        Assert.DoesNotContain("fetchGridByTerritory", output);

        // Moving east out of the first box must still find every territory, put the player in an
        // area and keep the camera over the marker.
        output = Session.Run("location 46.07,11.134768", "wait 0.5");
        Assert.Matches("Territories. Found: [0-9]+. Missing: 0", output);
        Assert.NotNull(DrasaNia.GameManager.GetPlayerArea());
        Vector3 marker = Game.localPlayerIcon.transform.position, camera = Managers.GUIManager.mapCamera.transform.position;
        Assert.Equal(new[] { camera.x, camera.z }, new[] { marker.x, marker.z });
    }

    [Fact]
    public void TheVectorTileAroundThePlayerBecomesMeshesAndComesFromTheCacheAfterwards()
    {
        string output = MapWorld.Start(true);

        Assert.Contains("vector.mapzen.com/osm/buildings,roads,water,landuse/15/17396/11648.json", output);
        GameObject tile = GameObject.Find("MeshBuildingGenerator/15-17396-11648");
        // Collects the vertex counts of the meshes under one layer of the tile; objects without a
        // MeshFilter are skipped.
        int[] Vertices(string layer) => Engine.Tree(GameObject.Find("MeshBuildingGenerator/15-17396-11648/" + layer)).Select(g => g.GetComponent<MeshFilter>()).Where(f => f != null).Select(f => f.sharedMesh.vertexCount).ToArray();
        Assert.Equal(2, Vertices("Building").Length);
        Assert.Single(Vertices("Road"));
        Assert.Single(Vertices("Water"));
        Assert.Empty(Vertices("Landuse"));
        Assert.Contains("Could not load the buildings", output);

        // Asking for the polygons again must use the cached tile rather than request it.
        output = Session.Call(() => Managers.WWWManager.GetPolygonData());
        Assert.Contains("Current tile in cache!", output);
        Assert.DoesNotContain("15/17396/11648.json", output);
    }

    [Fact]
    public void TappingAnAreaOffersTheActionsItsOwnerAndThePlayersPlaceAllow()
    {
        MapWorld.Start();

        // Tapping the area the player stands in fetches that area and offers the owner's actions
        // along with her two free slots.
        string output = Session.Run("tap Managers/game/gridOverlay " + MapSession.Location, "wait 0.5");
        Assert.Contains("api/area/single/" + MapWorld.Own, output);
        Assert.Equal(new[] { "BUILD", "HARVEST" }, MapWorld.PopupButtons());
        Assert.Equal("2", MapSession.Label("UIRoot/GUI/gameInfoSmallPopupBoxes/yourAreaBox/slotsAvailabe"));

        // Each tap starts with the previous popup hidden.
        const string close = "call UIRoot/GUI GUIManager.HidePopupIfPossible";
        Session.Run(close, "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5");
        // An enemy area seen from elsewhere shows its coins but offers no action.
        Assert.Empty(MapWorld.PopupButtons());
        Assert.Equal("18", MapSession.Label("UIRoot/GUI/gameInfoSmallPopupBoxes/areaBox/CurrentValueCoin"));

        // Standing inside the enemy area allows a raid.
        Session.Run(close, "location " + MapWorld.EnemyPlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.EnemyPlace, "wait 0.5");
        Assert.Equal(new[] { "START RAID" }, MapWorld.PopupButtons());
        output = Session.Run(close, "location " + MapWorld.FreePlace, "wait 0.5", "tap Managers/game/gridOverlay " + MapWorld.FreePlace, "wait 0.5");
        // An unclaimed area is not fetched from the server and only offers a claim.
        Assert.DoesNotContain("area/single", output);
        Assert.Equal(new[] { "CLAIM" }, MapWorld.PopupButtons());
    }

    [Fact]
    public void TappingABankRefreshesItShowsThePlayersDepositAndCentresTheCamera()
    {
        MapWorld.Start();

        // The bank is opened through its click handler, which must refresh it from the server by
        // area and building id.
        string output = Session.Run("call Managers/game/mapIconRoot/PointOfInterestBank(Clone) PointOfInterest.OnClick", "wait 0.5");
        Assert.Contains("api/buildings/" + MapWorld.Own + "/poi-bank", output);
        Assert.Equal(new[] { "INFO", "TRANSFER TO BANK", "UPGRADE" }, MapWorld.PopupButtons());
        Assert.Equal("60", MapSession.Label("UIRoot/GUI/gameInfoSmallPopupBoxes/bankBox/coinAmount"));
        Vector3 bank = Game.GetPOI("poi-bank").transform.position;
        Vector3 camera = Managers.GUIManager.mapCamera.transform.position;
        // The camera is centred on the bank in the ground plane; height is not compared.
        Assert.Equal(new[] { bank.x, bank.z }, new[] { camera.x, camera.z });
    }

    [Fact]
    public void TappingThePlayersMarkerShowsItsName()
    {
        MapWorld.Start();
        Session.Run("call Managers/game/localPlayerIcon PlayerGameIcon.OnClick");
        Assert.Equal("ann", MapSession.Label("UIRoot/GUI/gameInfoPopupBoxes/playerBox/playerName"));
    }

    [Fact]
    public void TheHudShowsThePlayersDataAndPowerComesBackEachInterval()
    {
        MapWorld.Start();
        // The HUD shows the first player's prepared coins, energy and power, and her name with
        // level 2.
        Assert.Equal(new[] { "30", "12", "90", "ann Lv 2" }, new[] { "coinsBar/valueLabel", "energyBar/valueLabel", "powerBar/valueLabel", "experienceBar/label" }.Select(p => MapSession.Label("UIRoot/GUI/hud/" + p)));

        // After a minute one power point is restored through the server, which the HUD and the
        // stored state both reflect; players[0] is the first player because Prepare lists her
        // first.
        string output = Session.Run("wait 60");
        Assert.Contains("api/user/updateHealth/" + MapWorld.Own, output);
        Assert.Equal("91", MapSession.Label("UIRoot/GUI/hud/powerBar/valueLabel"));
        Assert.Equal(91, (int)MapWorld.State()["players"][0]["power"]);
    }

    [Fact]
    public void ZoomButtonsAndPinchMoveTheCameraWithinItsLimitsAndResetZoomPutsItBack()
    {
        MapWorld.Start();
        Transform camera = Managers.GUIManager.mapCamera.transform;
        // Half a second of zoom-in brings the camera from its reset height of 8 to about 5.
        Session.Run("call UIRoot/GUI/hud/zoomControls CameraZoomControls.OnZoomInPress", "wait 0.5", "call UIRoot/GUI/hud/zoomControls CameraZoomControls.OnZoomInRelease");
        Assert.InRange(camera.position.y, 4.7f, 5.3f);
        // Ten seconds of zoom-out stop at the upper limit of 20, and ResetZoom returns to 8.
        Session.Run("call UIRoot/GUI/hud/zoomControls CameraZoomControls.OnZoomOutPress", "wait 10", "call UIRoot/GUI/hud/zoomControls CameraZoomControls.OnZoomOutRelease");
        Assert.Equal(20f, camera.position.y);
        Session.Run("call UIRoot/GUI GUIManager.ResetZoom");
        Assert.Equal(8f, camera.position.y);

        // Two fingers moving apart bring the camera closer to the map, together take it further.
        Session.Run("pinch 300");
        float closer = camera.position.y;
        // Closer means below the reset height of 8 but not under 2.
        Assert.InRange(closer, 2f, 7.9f);
        Session.Run("pinch -250");
        Assert.True(camera.position.y > closer);
    }
}

public class MapWorldRulesTests
{
    [Fact]
    public void TileCoverGivesTheZoom19TilesOfABoxAndAnAreasTerritoryIsItsQuadkeyCutByTwo()
    {
        // The box is min longitude, min latitude, max longitude, max latitude, covered at zoom 19
        // only, and it spans exactly two tiles.
        var tiles = TileCover.GetTiles(new List<double> { 11.1199, 46.0700, 11.1206, 46.0702 }, 19, 19);
        Assert.Equal(new[] { MapWorld.Own, MapWorld.Enemy }, tiles.Select(t => t.QuadKey()).OrderBy(q => q));
        // Cutting two digits from the 19-digit quadkey gives a 17-digit territory id.
        Assert.Equal("12022133111010002", PubnubManager.GetTerritoryIdFromAreaId(MapWorld.Own, 2));
    }

    [Fact]
    public void APointIsInsideAConvexPolygonOnlyWithinItsEdges()
    {
        // The corners go around the unit square in order; the outside points lie to the right of
        // it and below it.
        var square = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        Assert.True(Geometry.IsInsidePoly(new Vector2(0.5f, 0.5f), square));
        Assert.False(Geometry.IsInsidePoly(new Vector2(1.5f, 0.5f), square));
        Assert.False(Geometry.IsInsidePoly(new Vector2(0.5f, -0.1f), square));
    }
}
