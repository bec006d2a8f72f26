// Stand-in for the map game's REST server (a game's server, not rebuilt), its world part: the
// calls that read the map's state, answered from what map-server.json (in the --data folder)
// holds beside the players. A run may prepare that file: "areas" (claimed or stocked zoom-19
// areas: quadkeyId, _owner (a player's _id), resources {coin, energy}, slotsLeft), "pois" and
// "structures" (GeoJSON Point features whose properties hold _id, areaId, category, resources,
// HP, totalHP, armor, efficiency, upgradeLevel, upgradeTime, upgradeResources, upgradeCost) and
// "deposits" (a player's money in a bank: bank (the bank's _id), user, coin, energy).
// area/fetchGridByTerritory (the territories' claimed areas by faction, POIs, structures and the
// banks' account holders), area/single/{id}, buildings/{area}/{id}, user/details?ids=,
// user/mymoney and user/updateHealth/{area} (power back by 1 each time it is asked, up to 100)
// answer here; an unknown id answers {"success":false,"error":"..."}.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public static partial class MapGameServer
{
    const int MaxPower = 100;

    /// <summary>The world's answer to a logged-in player's call, or null when it is no world call.</summary>
    static WebResponse World(JObject state, JObject me, WebRequest request, string path)
    {
        string[] parts = path.Split('/');
        if (request.Method != "GET")
            return null;
        if (path == "area/fetchGridByTerritory")
            return Grid(state, Queries(request, "areaIds[]"));
        if (parts.Length == 3 && parts[0] == "area" && parts[1] == "single")
        {
            JObject area = Area(state, parts[2]);
            return area == null || area["_owner"] == null ? Fail(404, "Area not found") : Ok(AreaAnswer(state, area));
        }
        if (parts.Length == 3 && parts[0] == "buildings")
        {
            JObject poi = Building(state, "pois", parts[1], parts[2]);
            JObject structure = Building(state, "structures", parts[1], parts[2]);
            if (poi == null && structure == null)
                return Fail(404, "Building not found");
            return Ok(poi != null ? new JObject { ["poi"] = poi } : new JObject { ["structure"] = structure });
        }
        if (path == "user/details")
        {
            JArray users = new JArray();
            foreach (string id in (Query(request, "ids") ?? "").Split(','))
            {
                JObject player = Player(state, "_id", id);
                if (player == null)
                    return Fail(404, "User not found");
                users.Add(Public(player));
            }
            return Ok(new JObject { ["users"] = users });
        }
        if (path == "user/mymoney")
            return Ok(new JObject { ["banks"] = new JArray(List(state, "deposits").Where(d => (string)d["user"] == (string)me["_id"]).Select(d => d.DeepClone())) });
        if (parts.Length == 3 && parts[0] == "user" && parts[1] == "updateHealth")
        {
            me["power"] = Math.Min(MaxPower, (int)me["power"] + 1);
            Save(state);
            return Ok(new JObject { ["power"] = me["power"] });
        }
        return null;
    }

    /// <summary>The claimed areas, POIs, structures and banks of the territories (quadkeys cut by 2).</summary>
    static WebResponse Grid(JObject state, List<string> territories)
    {
        Func<string, bool> inside = areaId => areaId != null && areaId.Length > 2 && territories.Contains(areaId.Substring(0, areaId.Length - 2));
        List<JObject> claimed = List(state, "areas").Where(a => a["_owner"] != null && inside((string)a["quadkeyId"])).ToList();
        Func<string, JArray> byFaction = faction => new JArray(claimed.Select(a => AreaAnswer(state, a)).Where(a => (string)a["properties"]["faction"] == faction));
        List<JObject> pois = List(state, "pois").Where(p => inside((string)p["properties"]["areaId"])).ToList();
        List<JObject> structures = List(state, "structures").Where(p => inside((string)p["properties"]["areaId"])).ToList();
        JArray banks = new JArray();
        foreach (JObject bank in pois.Concat(structures).Where(IsBank))
        {
            string bankId = (string)bank["properties"]["_id"];
            banks.Add(new JObject
            {
                ["bankId"] = bankId,
                ["accountHolders"] = new JArray(List(state, "deposits").Where(d => (string)d["bank"] == bankId).Select(d => new JObject
                {
                    ["username"] = (string)Player(state, "_id", (string)d["user"])?["username"],
                    ["coin"] = d["coin"],
                    ["energy"] = d["energy"]
                }))
            });
        }
        return Ok(new JObject
        {
            ["humanAreas"] = byFaction("human"),
            ["evolvedAreas"] = byFaction("evolved"),
            ["pois"] = new JArray(pois),
            ["structures"] = new JArray(structures),
            ["bankDetails"] = banks
        });
    }

    /// <summary>A bank: a POI of the bank and exchange categories (46, 47) or a vault (502).</summary>
    static bool IsBank(JObject building)
    {
        int category = (int?)building["properties"]["category"] ?? 0;
        return category == 46 || category == 47 || category == 502;
    }

    /// <summary>An area as the server sends it: its properties with the owner's faction and name.</summary>
    static JObject AreaAnswer(JObject state, JObject area)
    {
        JObject properties = (JObject)area.DeepClone();
        JObject owner = Player(state, "_id", (string)area["_owner"]);
        properties["faction"] = owner?["faction"];
        properties["_ownerName"] = owner?["username"];
        return new JObject { ["properties"] = properties };
    }

    static JObject Area(JObject state, string quadkey)
    {
        return List(state, "areas").FirstOrDefault(a => (string)a["quadkeyId"] == quadkey);
    }

    static JObject Building(JObject state, string kind, string areaId, string id)
    {
        return List(state, kind).FirstOrDefault(b => (string)b["properties"]["_id"] == id && (string)b["properties"]["areaId"] == areaId);
    }

    /// <summary>The state's list of that name (made when the prepared file has none).</summary>
    static IEnumerable<JObject> List(JObject state, string name)
    {
        if (state[name] == null)
            state[name] = new JArray();
        return state[name].OfType<JObject>();
    }

    static List<string> Queries(WebRequest request, string name)
    {
        return request.Uri.Query.TrimStart('?').Split('&').Select(p => p.Split('=', 2)).Where(kv => kv.Length == 2 && Uri.UnescapeDataString(kv[0]) == name)
            .Select(kv => Uri.UnescapeDataString(kv[1])).ToList();
    }
}
