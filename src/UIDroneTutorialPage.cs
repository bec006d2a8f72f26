/*
 * Tutorial page whose Begin button stops background music, fades into the drone scene and logs a
 * game_drone event. Its Back button fades to the main scene and restarts the music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class UIDroneTutorialPage : Page {
    public GameObject sharebutton;

    /// <summary>
    /// The empty override does not call base.OnEnable.
    /// </summary>
    protected override void OnEnable()
    {
    }

    public void OnBeginPressed()
    {
        IZSingleton<SoundManager>.Instance.StopBGMmusic();
        IZSingleton<FadeManager>.Instance.FadeOut(() => SceneManager.LoadScene(Global.DroneScene), 1, false);
        Dictionary<string, object> simpleParameters = new Dictionary<string, object>();
        simpleParameters.Add("action", "gamestarted");
        AdvancedLogger.LogEvent("game_drone", simpleParameters);
    }
    // Use this for initialization
    void Start() {
       
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OnBackButtonPressed()
    {
        IZSingleton<FadeManager>.Instance.FadeOut(() => {
            SceneManager.LoadScene(Global.FPSMainSceneName);
            IZSingleton<SoundManager>.Instance.StartBGMmusic();
        }, 1, false);
    }
}
