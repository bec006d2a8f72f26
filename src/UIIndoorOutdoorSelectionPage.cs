/*
 * Indoor or outdoor place picker. The choice is written into the global match rules and sets
 * location accuracy. Outdoor also starts the radar and enables the map objects before moving to
 * the next page. The background object and material are forced back to visible and opaque, both on
 * enable and in every LateUpdate. Back fades the screen, drops the reservation and loads the main
 * scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;



public class UIIndoorOutdoorSelectionPage : Page
{
	public GameObject bg;

	public Material bgmat;

	public GameObject MapBoxLocationProvider;

	public GameObject map;

	protected override void OnEnable()
	{
		bg.SetActive(true);
		// DOColor tweens the material to opaque white over 0.25 s, fading in from whatever color
		// it currently has.
		bgmat.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f);
		base.OnEnable();
	}

	public void OnIndoorButtonPressed()
	{
		GlobalGameManager.areMatchRulesDirty = true;
		GlobalGameManager.matchRules.placeType = PlaceType.INDOOR;
		// Indoor play turns high-accuracy location off, while outdoor turns it on.
		IZSingleton<LocationManager>.Instance.highAccuracy(false);
		this.ShowPage("IndoorMatchSelectionPage");
	}

	public void OnOutdoorButtonPressed()
	{
		GlobalGameManager.areMatchRulesDirty = true;
		GlobalGameManager.matchRules.placeType = PlaceType.OUTDOOR;
		IZSingleton<RadarManagerMapBox>.Instance.startNow();
		map.SetActive(true);
		MapBoxLocationProvider.SetActive(true);
		IZSingleton<LocationManager>.Instance.highAccuracy(true);
		this.ShowPage("OutdoorMatchSelectionPage");
	}

	public void OnBackButtonPressed()
	{
		// The reservation is dropped, accuracy lowered and the scene loaded only after the 1 s
		// fade finishes.
		IZSingleton<FadeManager>.Instance.FadeOut(delegate
		{
			IZSingleton<QuickMatchDataConnection>.Instance.deleteReservation();
			IZSingleton<LocationManager>.Instance.highAccuracy(false);
			SceneManager.LoadScene(Global.FPSMainSceneName);
		}, 1f, false);
	}

	public void LateUpdate()
	{
		// Repairs the background each frame: it reactivates the background if it is inactive
		// anywhere in the hierarchy, or starts a fresh fade-in if the material alpha is exactly 0.
		if (!bg.activeInHierarchy)
		{
			bg.SetActive(true);
			bgmat.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f);
		}
		else if (bgmat.GetColor("_Color").a == 0f)
		{
			bgmat.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f);
		}
	}
}
