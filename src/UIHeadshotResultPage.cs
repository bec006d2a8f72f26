/*
 * Fills the end-of-match screen from the values HeadshotPlayerManager.UpdateScore saved in
 * PlayerPrefs. It reports the score to the platform leaderboard when the user is signed in and
 * fetches a localized banner link for the buy button. Its buttons lead to the tutorial page or
 * fade back to the main scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class UIHeadshotResultPage : UIVXPage
{
	public GameObject buyNowBanner;

	public Text headshots;

	public Text multiplier;

	public Text accuracy;

	public Text score;

	public Text bestScore;

	public string url = "http://banner.example";

	private string[] path = new string[4];

	private void Start()
	{
		// Seeds BestScore from the current score when no best score exists yet.
		if (!PlayerPrefs.HasKey("BestScore"))
		{
			PlayerPrefs.SetInt("BestScore", PlayerPrefs.GetInt("CurrentScore"));
		}
		bestScore.text = "Best score: " + PlayerPrefs.GetInt("BestScore");
		score.text = "Score: " + PlayerPrefs.GetInt("CurrentScore");
		// Any exception from the social API is swallowed, so the rest of the page still fills.
		try
		{
			if (Social.localUser.authenticated)
			{
				Social.ReportScore(PlayerPrefs.GetInt("CurrentScore"), "LEADERBOARD_ID_PLACEHOLDER", null);
			}
		}
		catch
		{
		}
		multiplier.text = "Max Multiplier: X" + PlayerPrefs.GetInt("MaxMultiplier").ToString();
		headshots.text = "Headshots: " + PlayerPrefs.GetInt("TotalHeadShots");
		float @float = PlayerPrefs.GetFloat("CurrentAccuracy");
		// Stored accuracy is a ratio from 0 to 1; 0.456 shows as 46%.
		int num = Mathf.RoundToInt(@float * 100f);
		Debug.Log("Accuracy Value " + @float);
		accuracy.text = "Accuracy: " + num + "%";
		path[0] = "config";
		path[1] = "localization";
		path[2] = Application.systemLanguage.ToString();
		path[3] = "banner_url";
		// Looks up config/localization/<system language>/banner_url. On failure or an empty value,
		// the same array is reused with the language slot set to English for a second try, and url
		// keeps its field value if both lookups fail.
		IZSingleton<DataConnection>.Instance.ReadValueAs<string>(path, delegate(bool res, string value)
		{
			if (res && !string.IsNullOrEmpty(value))
			{
				url = value;
				Debug.Log(path[2] + ": url retrieved -> " + url);
			}
			else
			{
				path[2] = "English";
				IZSingleton<DataConnection>.Instance.ReadValueAs<string>(path, delegate(bool _res, string _value)
				{
					if (_res && !string.IsNullOrEmpty(_value))
					{
						url = _value;
						Debug.Log("fallback  url retrieved -> " + url);
					}
				});
			}
		});
	}

	public void OnBuyNowClick()
	{
		Application.OpenURL(url);
	}

	public void OnContinuePressed()
	{
		ShowPage("HeadshotTutorialPage");
	}

	public void OnBackButtonPressed()
	{
		IZSingleton<FadeManager>.Instance.FadeOut(delegate
		{
			SceneManager.LoadScene(Global.FPSMainSceneName);
			IZSingleton<SoundManager>.Instance.StartBGMmusic();
		}, 1f, false);
	}

	private void Update()
	{
	}
}
