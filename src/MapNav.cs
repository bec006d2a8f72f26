using System.Collections;
using DrasaNia;
using UnityEngine;

/// <summary>
/// GPS map navigation: starts the location service, takes the first fix as the map's origin
/// (iniRef, the fix in the map's Mercator units, 1/100 of a metre at the equator), then
/// follows the phone: userLat/userLon and the player's place on the map (cam, the map camera
/// rig, and the player's marker are brought there when the phone moves; leaving the loaded block
/// reloads the grid around it). In the tutorial the map is placed on a fixed location and no GPS
/// is asked.
/// </summary>
public class MapNav : GameBehaviour
{
	public Transform cam;
	public bool ready;
	public bool gpsFix;
	public Vector3 iniRef;
	public float userLat;
	public float userLon;

	bool tutorial;
	Rect block;

	public IEnumerator Reset(bool tutorial, GeoLocation start)
	{
		this.tutorial = tutorial;
		ready = false;
		if (tutorial)
		{
			SetPosition(start.Lattitude, start.Longitude);
		}
		else
		{
			gpsFix = false;
			Input.location.Start();
			while (Input.location.status != LocationServiceStatus.Running)
			{
				Console.Log(ConsoleMessageType.MapNav, "Waiting for a GPS fix");
				yield return new WaitForSeconds(0.5f);
			}
			SetPosition(Input.location.lastData.latitude, Input.location.lastData.longitude);
		}
		iniRef = Mercator(userLat, userLon);
		block = Game.settings.GetBlock(new GeoLocation(userLon, userLat));
		gpsFix = true;
		ready = true;
	}

	/// <summary>Places the map again on the player's location.</summary>
	public void ReloadMap()
	{
		iniRef = Mercator(userLat, userLon);
		cam.position = new Vector3(0, cam.position.y, 0);
	}

	public void Update()
	{
		if (!ready || tutorial || Input.location.status != LocationServiceStatus.Running)
			return;
		if (userLat == Input.location.lastData.latitude && userLon == Input.location.lastData.longitude)
			return;
		SetPosition(Input.location.lastData.latitude, Input.location.lastData.longitude);
		Vector3 here = Mercator(userLat, userLon) - iniRef;
		cam.position = new Vector3(here.x, cam.position.y, here.z);
		Transform marker = Game.localPlayerIcon.transform;
		marker.position = new Vector3(here.x, marker.position.y, here.z);
		if (Game.GameStarted && !block.Contains(new Vector2(userLon, userLat)))
		{
			block = Game.settings.GetBlock(new GeoLocation(userLon, userLat));
			Game.UpdateGrid();
		}
	}

	void SetPosition(float lat, float lon)
	{
		userLat = lat;
		userLon = lon;
	}

	static Vector3 Mercator(float lat, float lon)
	{
		return new Vector3(lon * 20037508.34f / 18000, 0, Mathf.Log(Mathf.Tan((90 + lat) * Mathf.PI / 360)) / Mathf.Deg2Rad * 1113.195f);
	}
}
