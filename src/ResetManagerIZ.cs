using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Leaves a match: the match's manager goes, the match back end lets invites in again, the reset
/// scene loads, and from there the menu.
/// </summary>
public static class ResetManagerIZ
{
    public static void ResetGame()
    {
        GameManager match = Object.FindObjectOfType<GameManager>();
        if (match != null)
            Object.Destroy(match.gameObject);
        IZSingleton<QuickMatchDataConnection>.Instance.reset();
        SceneManager.sceneLoaded += BackToMain;
        SceneManager.LoadScene(Global.FPSResetScene);
    }

    private static void BackToMain(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= BackToMain;
        SceneManager.LoadScene(Global.FPSMainSceneName);
    }
}
