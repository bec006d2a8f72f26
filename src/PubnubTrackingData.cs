using System.Globalization;
using DrasaNia;
using SimpleJSON;
using UnityEngine;

public class PubnubTrackingData 
{
    public string id;
    public float lon;
    public float lat;
    public float rotation;
    public bool isDrone;
    public Faction? faction;

    public string ToJSONString()
    {
        JSONNode json = new JSONClass();

        json["id"] = id;
        // Numbers are formatted with the invariant culture, so the decimal separator is the same
        // on every device.
        json["lon"] = lon.ToString(CultureInfo.InvariantCulture);
        json["lat"] = lat.ToString(CultureInfo.InvariantCulture);
        json["rotation"] = rotation.ToString(CultureInfo.InvariantCulture);
        // The drone flag is sent as "1" or "0"; "faction" (lower case, as ParseFaction reads it) is
        // omitted entirely when null.
        json["drone"] = isDrone ? "1" : "0";
        if (faction != null)
            json["faction"] = faction.Value.ToParameterString();

        return json.ToString(string.Empty);
    }
}
