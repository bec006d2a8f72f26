/*
 * Single-player game menu; each game button leads to its tutorial page in its own scene and logs a
 * button-press analytics event after navigation starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISinglePlayer : Page
{
    public Button DroneFight;
    public GameObject shareBtn;
    public Text GyroscopeWarning;
    public bool debugGyro = true;

    // Start is called before the first frame update
    void Start()
    {
        // Devices without a gyroscope see the warning and get a disabled drone fight button; the
        // headshot button is not gated.
        GyroscopeWarning.gameObject.SetActive(!SystemInfo.supportsGyroscope);
        DroneFight.interactable = SystemInfo.supportsGyroscope;
    }

    public void OnDroneFightPressed()
    {
        ShowPage("DroneTutorial", Global.DroneTutorial);
        AdvancedLogger.LogEvent("game_drone", new Dictionary<string, object>() {{"action", "buttonpressed"}});
    }

    public void OnHeadshotGamePressed()
    {
        ShowPage("HeadshotTutorialPage", Global.HeadshotTutorial);
        AdvancedLogger.LogEvent("game_headshot", new Dictionary<string, object>() {{"action", "buttonpressed"}});
    }

    public void OnOptionPressed()
    {
        ShowPage("OptionPage");
    }
    public void OnBackButtonPressed()
    {
        ShowPage("MainMenu");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
