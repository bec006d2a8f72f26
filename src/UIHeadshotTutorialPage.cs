/*
 * Tutorial page shown before a headshot match: Begin stops the menu music, fades, loads the
 * headshot scene and logs a game-started event, while Back fades to the main scene and restarts
 * the music.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class UIHeadshotTutorialPage : UIVXPage
{
	public UnityEngine.GameObject sharebutton;

	protected override void OnEnable()
	{
	}

	public void OnBeginPressed()
	{
		IZSingleton<SoundManager>.Instance.StopBGMmusic();
		IZSingleton<FadeManager>.Instance.FadeOut(delegate
		{
			SceneManager.LoadScene(Global.HeadshotGameScene);
		}, 1f, false);
		// The analytics event is logged at once, while the scene load waits for the fade callback.
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("action", "gamestarted");
		AdvancedLogger.LogEvent("game_headshot", dictionary);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnBackButtonPressed()
	{
		IZSingleton<FadeManager>.Instance.FadeOut(delegate
		{
			SceneManager.LoadScene(Global.FPSMainSceneName);
			IZSingleton<SoundManager>.Instance.StartBGMmusic();
		}, 1f, false);
	}
}
