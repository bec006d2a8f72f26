/*
 * Result page that, on Start, stops all Wwise audio and fills its texts from PlayerPrefs values
 * under DroneFight_ keys. When the local user is signed in, it also reports score and wave to
 * leaderboards. It then fetches a banner link stored per system language through DataConnection.
 * If that read fails or is empty, it retries once with English; until a read succeeds, url keeps
 * its field default. The buttons open that link, show the leaderboards, switch to the tutorial
 * page or fade back to the main scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDroneResultPage : Page
{
    public GameObject scoresButton;
    public GameObject buyNowBanner;
    public Text accuracyText;
    public Text killedDronesText;
    public Text levelReachedText;
    public Text scoreText;
    public Text timeText;
    public string url = "http://banner.example";
    private string[] path = new string[4];

    private void Start()
    {
        AkSoundEngine.StopAll();
        // The stored time is split as whole seconds, e.g. 3725 gives 1h 2m 5s.
        int seconds_number = PlayerPrefs.GetInt("DroneFight_Time") % 60;
        int minutes_number = (PlayerPrefs.GetInt("DroneFight_Time") / 60) % 60;
        int hours_number = (PlayerPrefs.GetInt("DroneFight_Time") / 60 / 60);

        timeText.text = "Time of Play: " + hours_number + "h " + minutes_number + "m " + seconds_number + "s";
        scoreText.text = "Score: " + PlayerPrefs.GetInt("DroneFight_CurrentScore");
        levelReachedText.text = "YOU REACHED WAVE " + PlayerPrefs.GetInt("DroneFight_CurrentLevelReached");
        // The ".0" format keeps one decimal and no leading zero, so 0.873 shows as 87.3 and 0.004
        // as .4.
        string accuracy = (PlayerPrefs.GetFloat("DroneFight_CurrentAccuracy") * 100.0f).ToString(".0");
        accuracyText.text = "Accuracy: " + accuracy + "%";
        killedDronesText.text = "Kills: " + PlayerPrefs.GetInt("DroneFight_CurrentKills");

        // Any exception from the Social calls is swallowed, so the banner lookup below still runs.
        try
        {
            if (Social.localUser.authenticated)
            {
                scoresButton.SetActive(true);
                Social.ReportScore(PlayerPrefs.GetInt("DroneFight_CurrentScore"), "YOUR_SCORE_LEADERBOARD_ID", (bool success) =>
                {
                    Debug.Log("HighScore " + success + " " + PlayerPrefs.GetInt("DroneFight_CurrentScore"));

                });
                Social.ReportScore(PlayerPrefs.GetInt("DroneFight_CurrentLevelReached"), "YOUR_LEVEL_LEADERBOARD_ID", (bool success) =>
                {
                    Debug.Log("Level reached " + success + " " + PlayerPrefs.GetInt("DroneFight_CurrentLevelReached"));
                });
            }
            
        }
        catch
        {

        }

        path[0] = "config";
        path[1] = "localization";
        // The language segment is the SystemLanguage enum name.
        path[2] = Application.systemLanguage.ToString();
        path[3] = "banner_url";

        //FALLBACK
        IZSingleton<DataConnection>.Instance.ReadValueAs<string>(path, (res, value) => {
            if (res && !string.IsNullOrEmpty(value))
            {
                url = value;
                Debug.Log(path[2] + ": url retrieved -> " + url);
            }
            else
            {
                // The shared path array is changed in place, so the retry reads the same keys with
                // English.
                path[2] = "English";
                IZSingleton<DataConnection>.Instance.ReadValueAs<string>(path, (_res, _value) => {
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

    public void OnScoresClick()
    {
        Dictionary<string, object> simpleParameters = new Dictionary<string, object>();
        simpleParameters.Add("action", "drone");
        // An analytics event is logged before the leaderboard UI opens.
        AdvancedLogger.LogEvent("leaderboard", simpleParameters);



        Social.ShowLeaderboardUI();
    }

    public void OnContinuePressed()
    {
        ShowPage("DroneTutorialPage");

    }
    public void OnBackButtonPressed()
    {
        // The main scene loads and background music restarts only in the fade-out callback.
        IZSingleton<FadeManager>.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene(Global.FPSMainSceneName);
            IZSingleton<SoundManager>.Instance.StartBGMmusic();
        }, 1, false);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
