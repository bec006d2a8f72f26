using UnityEngine.SceneManagement;

/// <summary>
/// Leaves a match: the reset scene clears the match's managers and goes back to the menu.
/// </summary>
public static class ResetManagerIZ
{
    public static void ResetGame()
    {
        SceneManager.LoadScene(Global.FPSResetScene);
    }
}
