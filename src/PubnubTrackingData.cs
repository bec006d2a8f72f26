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
        // Numbers are formatted with the current culture, so the decimal separator can differ
        // between devices.
        json["lon"] = lon.ToString();
        json["lat"] = lat.ToString();
        json["rotation"] = rotation.ToString();
        // The drone flag is sent as "1" or "0"; "faction" (lower case, as ParseFaction reads it) is
        // omitted entirely when null.
        json["drone"] = isDrone ? "1" : "0";
        if (faction != null)
            json["faction"] = faction.Value.ToParameterString();

        return json.ToString(string.Empty);
    }
}
