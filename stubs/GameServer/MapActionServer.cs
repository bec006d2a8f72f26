// Stand-in for the map game's REST server (a game's server, not rebuilt), its action part: each
// call applies its plain effect to the state in map-server.json and answers in the shape the app
// reads. area/claim/{id} (the area becomes the player's, for 50 power), buildings/harvest/{area}/{building},
// area/transferResources/from|to/{area} (an own area's stock), buildings/transferToBank and
// transferFromBank/{area}/{bank} (the player's deposit), area/startRaid/{area} (a raid on another
// faction's area, taking a tenth of its stock a minute), area/tickRaid/{raid} (half a minute of it),
// area/finishRaid/{area} (the loot goes to the raider), area/blockRaid/{area} (the owner ends it;
// what was taken is lost), area/getRaidById/{raid}, buildings/create/{area}/{category} (a structure
// on a free slot of an own area, for its price in StructurePrices) and
// buildings/upgrade/{area}/{building} (the coins and energy paid go to the upgrade; a paid-up cost
// raises the level). A price or payment comes off what the player carries and the totals, refused
// when the player carries less. Carried resources stay within the player's limits; the player's
// totals (resourcesTotal) go up and down with them. An unknown id, or an action the state does not
// allow, answers {"success":false,"error":"..."}.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public static partial class MapGameServer
{
    const int ClaimPowerCost = 50;
    static readonly string[] StructureNames = { "solarpanel", "cryptominer", "vault", "armory", "warehouse", "emp" };

    /// <summary>The coins and energy a structure costs; the host's build cards show them (the armory and the EMP, which no card offers, cost nothing).</summary>
    public static readonly Dictionary<string, int[]> StructurePrices = new Dictionary<string, int[]>
    {
        ["solarpanel"] = new[] { 10, 0 }, ["cryptominer"] = new[] { 20, 5 }, ["vault"] = new[] { 30, 0 }, ["warehouse"] = new[] { 15, 0 }
    };

    /// <summary>The answer to a logged-in player's action, or null when it is no action call.</summary>
    static WebResponse Action(JObject state, JObject me, WebRequest request, string path)
    {
        string[] p = path.Split('/');
        bool byArea = p.Length == 4 && p[0] == "buildings";
        string call = request.Method + " " + string.Join("/", p.Take(p.Length - 1 - (byArea ? 1 : 0)));
        string id = p[p.Length - 1];
        string areaId = byArea ? p[2] : id;
        JObject area = Area(state, areaId);
        WebResponse answer;
        switch (call)
        {
            case "POST area/claim": answer = Claim(state, me, areaId, area); break;
            case "POST buildings/harvest": answer = Harvest(state, me, Building(state, "pois", areaId, id) ?? Building(state, "structures", areaId, id)); break;
            case "POST area/transferResources/from": answer = OwnArea(me, area) ?? Ok(new JObject { ["gap"] = Move(area["resources"], me["resources"], me) }); break;
            case "POST area/transferResources/to": answer = OwnArea(me, area) ?? Ok(new JObject { ["gap"] = Move(me["resources"], area["resources"], null) }); break;
            case "POST buildings/transferToBank": answer = Bank(state, me, areaId, id, true); break;
            case "POST buildings/transferFromBank": answer = Bank(state, me, areaId, id, false); break;
            case "POST area/startRaid": answer = StartRaid(state, me, area); break;
            case "GET area/tickRaid": answer = TickRaid(state, Raid(state, r => (string)r["_id"] == id && r["attackEnd"] == null)); break;
            case "POST area/finishRaid": answer = EndRaid(state, Raid(state, r => (string)r["areaId"] == areaId && (string)r["raiderId"] == (string)me["_id"] && r["attackEnd"] == null), "finished"); break;
            case "POST area/blockRaid": answer = OwnArea(me, area) ?? EndRaid(state, Raid(state, r => (string)r["areaId"] == areaId && r["attackEnd"] == null), "blocked"); break;
            case "GET area/getRaidById":
                JObject raid = Raid(state, r => (string)r["_id"] == id);
                answer = raid == null ? Fail(404, "Raid not found") : Ok(new JObject { ["result"] = raid.DeepClone() });
                break;
            case "POST buildings/create": answer = Create(state, me, area, areaId, id); break;
            case "POST buildings/upgrade": answer = Upgrade(me, Building(state, "pois", areaId, id) ?? Building(state, "structures", areaId, id), request); break;
            default: return null;
        }
        if (answer.StatusCode == 200)
            Save(state);
        return answer;
    }

    static WebResponse Claim(JObject state, JObject me, string areaId, JObject area)
    {
        if (areaId.Length != 19 || areaId.Any(c => c < '0' || c > '3'))
            return Fail(404, "Area not found");
        if (area != null && area["_owner"] != null)
            return Fail(409, "This area is already claimed");
        if ((int)me["power"] < ClaimPowerCost)
            return Fail(403, "Not enough power to claim this area");
        if (area == null)
            ((JArray)state["areas"]).Add(area = new JObject { ["quadkeyId"] = areaId, ["resources"] = new JObject { ["coin"] = 0, ["energy"] = 0 }, ["slotsLeft"] = 3 });
        area["_owner"] = me["_id"];
        me["power"] = (int)me["power"] - ClaimPowerCost;
        return Ok(AreaAnswer(state, area));
    }

    static WebResponse Harvest(JObject state, JObject me, JObject poi)
    {
        if (poi == null)
            return Fail(404, "Building not found");
        return Ok(new JObject { ["gapCovered"] = Move(poi["properties"]["resources"], me["resources"], me) });
    }

    static WebResponse OwnArea(JObject me, JObject area)
    {
        if (area == null)
            return Fail(404, "Area not found");
        return (string)area["_owner"] == (string)me["_id"] ? null : Fail(403, "This is not your area");
    }

    static WebResponse Bank(JObject state, JObject me, string areaId, string bankId, bool deposit)
    {
        JObject bank = Building(state, "pois", areaId, bankId) ?? Building(state, "structures", areaId, bankId);
        if (bank == null || !IsBank(bank))
            return Fail(404, "Bank not found");
        JObject account = List(state, "deposits").FirstOrDefault(d => (string)d["bank"] == bankId && (string)d["user"] == (string)me["_id"]);
        if (account == null)
            ((JArray)state["deposits"]).Add(account = new JObject { ["bank"] = bankId, ["user"] = me["_id"], ["coin"] = 0, ["energy"] = 0 });
        JObject gap = deposit ? Move(me["resources"], account, null) : Move(account, me["resources"], me);
        JToken stock = bank["properties"]["resources"];
        foreach (string kind in new[] { "coin", "energy" })
            stock[kind] = (int)stock[kind] + (deposit ? 1 : -1) * (int)gap[kind];
        return Ok(new JObject { ["gap"] = gap });
    }

    static WebResponse StartRaid(JObject state, JObject me, JObject area)
    {
        if (area == null)
            return Fail(404, "Area not found");
        JObject owner = Player(state, "_id", (string)area["_owner"]);
        if (owner == null || (string)owner["faction"] == (string)me["faction"])
            return Fail(403, "You cannot raid this area");
        if (Raid(state, r => (string)r["areaId"] == (string)area["quadkeyId"] && r["attackEnd"] == null) != null)
            return Fail(409, "This area is already being raided");
        JObject rate = new JObject { ["coin"] = Math.Max(1, (int)area["resources"]["coin"] / 10), ["energy"] = Math.Max(1, (int)area["resources"]["energy"] / 10) };
        string raidId = Guid.NewGuid().ToString("N").Substring(0, 24);
        List(state, "raids");
        ((JArray)state["raids"]).Add(new JObject
        {
            ["_id"] = raidId, ["areaId"] = area["quadkeyId"], ["raiderId"] = me["_id"], ["status"] = "started", ["raidRate"] = rate,
            ["resourceStolen"] = new JObject { ["coin"] = 0, ["energy"] = 0 }, ["attackStart"] = DateTime.UtcNow.ToString("o")
        });
        return Ok(new JObject { ["raidId"] = raidId, ["raidRate"] = rate.DeepClone() });
    }

    static WebResponse TickRaid(JObject state, JObject raid)
    {
        if (raid == null)
            return Fail(404, "Raid not found");
        JToken stock = Area(state, (string)raid["areaId"])["resources"];
        foreach (string kind in new[] { "coin", "energy" })
        {
            int taken = Math.Min((int)stock[kind], ((int)raid["raidRate"][kind] + 1) / 2);
            stock[kind] = (int)stock[kind] - taken;
            raid["resourceStolen"][kind] = (int)raid["resourceStolen"][kind] + taken;
        }
        return Ok(new JObject { ["result"] = raid.DeepClone() });
    }

    static WebResponse EndRaid(JObject state, JObject raid, string status)
    {
        if (raid == null)
            return Fail(404, "No raid on this area");
        JObject raider = Player(state, "_id", (string)raid["raiderId"]);
        JObject loot = (JObject)raid["resourceStolen"];
        foreach (string kind in new[] { "coin", "energy" })
        {
            raider["resources"][kind] = (int)raider["resources"][kind] + (int)loot[kind];
            raider["resourcesTotal"][kind] = (int)raider["resourcesTotal"][kind] + (int)loot[kind];
        }
        raid["status"] = status;
        raid["attackEnd"] = DateTime.UtcNow.ToString("o");
        return Ok(new JObject { ["result"] = new JObject { ["status"] = status, ["raiderId"] = raid["raiderId"], ["areaId"] = raid["areaId"], ["resources"] = loot.DeepClone() } });
    }

    static WebResponse Create(JObject state, JObject me, JObject area, string areaId, string category)
    {
        WebResponse refused = OwnArea(me, area);
        if (refused != null)
            return refused;
        int index = Array.IndexOf(StructureNames, category);
        if (index < 0)
            return Fail(404, "Unknown structure");
        if ((int)area["slotsLeft"] <= 0)
            return Fail(409, "No free slot in this area");
        int[] price = StructurePrices.GetValueOrDefault(category, new int[2]);
        refused = Pay(me, new JObject { ["coin"] = price[0], ["energy"] = price[1] });
        if (refused != null)
            return refused;
        area["slotsLeft"] = (int)area["slotsLeft"] - 1;
        JObject structure = new JObject
        {
            ["type"] = "Feature",
            ["geometry"] = new JObject { ["type"] = "Point", ["coordinates"] = new JArray(Centre(areaId)) },
            ["properties"] = new JObject
            {
                ["_id"] = Guid.NewGuid().ToString("N").Substring(0, 24), ["areaId"] = areaId, ["_owner"] = me["_id"], ["category"] = 500 + index,
                ["resources"] = new JObject { ["coin"] = 0, ["energy"] = 0 }, ["slotsOccupied"] = 1, ["upgradeLevel"] = 0,
                ["upgradeResources"] = new JObject { ["coin"] = 0, ["energy"] = 0 }, ["upgradeCost"] = new JObject { ["coin"] = 0, ["energy"] = 0 }
            }
        };
        List(state, "structures");
        ((JArray)state["structures"]).Add(structure);
        return Ok(new JObject { ["structure"] = structure.DeepClone() });
    }

    static WebResponse Upgrade(JObject me, JObject building, WebRequest request)
    {
        if (building == null)
            return Fail(404, "Building not found");
        JToken paid = new JObject { ["coin"] = (int)Number(Field(request, "coin")), ["energy"] = (int)Number(Field(request, "energy")) };
        WebResponse refused = Pay(me, paid);
        if (refused != null)
            return refused;
        JToken properties = building["properties"], stored = properties["upgradeResources"], cost = properties["upgradeCost"];
        foreach (string kind in new[] { "coin", "energy" })
            stored[kind] = (int)stored[kind] + (int)paid[kind];
        if ((int)stored["coin"] >= (int)cost["coin"] && (int)stored["energy"] >= (int)cost["energy"])
        {
            properties["upgradeLevel"] = (int)properties["upgradeLevel"] + 1;
            properties["lastUpgradeTime"] = DateTime.UtcNow.ToString("o");
            properties["upgradeResources"] = new JObject { ["coin"] = 0, ["energy"] = 0 };
        }
        return Ok((JObject)building.DeepClone());
    }

    /// <summary>Takes PAID off what the player carries and off the totals; refused when the player carries less.</summary>
    static WebResponse Pay(JObject me, JToken paid)
    {
        JToken carried = me["resources"];
        if ((int)paid["coin"] > (int)carried["coin"] || (int)paid["energy"] > (int)carried["energy"])
            return Fail(403, "You do not carry that much");
        foreach (string kind in new[] { "coin", "energy" })
        {
            carried[kind] = (int)carried[kind] - (int)paid[kind];
            me["resourcesTotal"][kind] = (int)me["resourcesTotal"][kind] - (int)paid[kind];
        }
        return null;
    }

    /// <summary>
    /// Moves what FROM holds to TO; when TO is a player's resources (PLAYER given), only as much
    /// as the player can still carry, also counted in the player's totals; what a player's
    /// resources give is taken off the player's totals. Answers what moved.
    /// </summary>
    static JObject Move(JToken from, JToken to, JObject player)
    {
        JToken payerTotal = from.Parent?.Parent?["resourcesTotal"];
        JObject gap = new JObject();
        foreach (string kind in new[] { "coin", "energy" })
        {
            int amount = (int)from[kind];
            if (player != null)
            {
                amount = Math.Max(0, Math.Min(amount, (int)player["resourceLimit"][kind] - (int)to[kind]));
                player["resourcesTotal"][kind] = (int)player["resourcesTotal"][kind] + amount;
            }
            if (payerTotal != null)
                payerTotal[kind] = (int)payerTotal[kind] - amount;
            from[kind] = (int)from[kind] - amount;
            to[kind] = (int)to[kind] + amount;
            gap[kind] = amount;
        }
        return gap;
    }

    static JObject Raid(JObject state, Func<JObject, bool> match)
    {
        return List(state, "raids").FirstOrDefault(match);
    }

    /// <summary>The centre [lon, lat] of a zoom-19 area given by its quadkey.</summary>
    static double[] Centre(string quadkey)
    {
        int x = 0, y = 0;
        foreach (char digit in quadkey)
        {
            x = x * 2 + ((digit - '0') & 1);
            y = y * 2 + ((digit - '0') >> 1);
        }
        double n = 1 << quadkey.Length;
        return new[] { (x + 0.5) / n * 360 - 180, Math.Atan(Math.Sinh(Math.PI * (1 - 2 * (y + 0.5) / n))) * 180 / Math.PI };
    }
}
