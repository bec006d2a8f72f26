using System;
using System.Globalization;
using DrasaNia;
using SimpleJSON;

/// <summary>
/// A building on the map as the server describes it (a GeoJSON feature): the base of points of
/// interest and structures. Its place comes from the point geometry ([lon, lat]); the rest from
/// the feature's properties.
/// </summary>
public class BuildingData
{
	public string id;
	public string areaId;
	public GeoLocation geoLocation;
	public int coins;
	public int energy;
	public float HP;
	public float totalHP;
	public float armor;
	public float efficiency;
	public int upgradeLevel;
	public DateTime lastUpgradeTime;
	public double upgradeTime;
	public int storedCoinsToUpgrade;
	public int totalCoinsToUpgrade;
	public int storedEnenrgyToUpgrade;
	public int totalEnenrgyToUpgrade;

	public BuildingData(JSONNode json)
	{
		var properties = json["properties"];
		var coordinates = json["geometry"]["coordinates"];
		id = properties["_id"];
		areaId = properties["areaId"];
		geoLocation = new GeoLocation(coordinates[0].AsFloat, coordinates[1].AsFloat);
		coins = properties["resources"]["coin"].AsInt;
		energy = properties["resources"]["energy"].AsInt;
		HP = properties["HP"].AsFloat;
		totalHP = properties["totalHP"].AsFloat;
		armor = properties["armor"].AsFloat;
		efficiency = properties["efficiency"].AsFloat;
		upgradeLevel = properties["upgradeLevel"].AsInt;
		upgradeTime = properties["upgradeTime"].AsFloat;
		lastUpgradeTime = properties["lastUpgradeTime"] == null ? DateTime.MinValue
			: DateTime.Parse(properties["lastUpgradeTime"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		storedCoinsToUpgrade = properties["upgradeResources"]["coin"].AsInt;
		totalCoinsToUpgrade = properties["upgradeCost"]["coin"].AsInt;
		storedEnenrgyToUpgrade = properties["upgradeResources"]["energy"].AsInt;
		totalEnenrgyToUpgrade = properties["upgradeCost"]["energy"].AsInt;
	}
}
