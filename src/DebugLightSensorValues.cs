/*
 * Shows a debug readout of weapon LED intensity, camera brightness, accuracy and shot counts. At
 * Start it deactivates itself unless the player's debugMode is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class debugLightSensorValues : MonoBehaviour
{

	public Text debug;
	CameraPreview cameraPreview;
	GameManager gminstance;

	// Use this for initialization
	void Start () {
		gminstance = FindObjectOfType<GameManager>();
		if (IZSingleton<Player>.Instance.playerData.debugMode == false)
		{
			gameObject.SetActive(false);
			return;
		}

		cameraPreview = FindObjectOfType<CameraPreview> ();

	}

	// Update is called once per frame
	void Update () {
		// The text is rebuilt every frame only while the GameManager, the current weapon and the
		// camera preview are all present.
		if (gminstance != null && GameManager.playerManager.CurrentWeapon != null && cameraPreview != null)
        {
			string value = "led intensity: " + GameManager.playerManager.CurrentWeapon.GetLedIntensity () + 
							"\nbrightness: " + cameraPreview.GetNormalizedBrightness() + 
							"\nAccuracy: " + GameManager.playerManager.MainPlayer.accuracy + 
							"\nShots fired: " + GameManager.playerManager.totalRoundsFired + 
							"\nShots on target: " + GameManager.playerManager.totalRoundsOnTarget;
			debug.text = value;
		}
	}
}
