/*
 * Fades between scenes. A load request stores the target and triggers the fade-out, OnFadeComplete
 * loads that target, and each scene load triggers the fade-in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[Prefab("LevelManager")]
public class LevelManager : IZSingleton<LevelManager>
{
    public Animator animator;

    /// <summary>
    /// Holds either a scene name or a boxed build index, whichever FadeToLevel overload ran last.
    /// </summary>
    private object levelToLoad;
    // Use this for initialization
    void Start()
    {
        //fade back in when its a new scene
        SceneManager.sceneLoaded += FadeIn;
    }

    public void FadeToNextLevel()
    {
        // Wraps to the first scene after the last; with 5 scenes and index 4 active, (4 + 1) % 5
        // gives 0.
        FadeToLevel((SceneManager.GetActiveScene().buildIndex + 1) % (SceneManager.sceneCountInBuildSettings));
    }

    public void FadeToLevel(int levelIndex)
    {
        levelToLoad = levelIndex;
        animator.ResetTrigger("FadeIn");
        animator.SetTrigger("FadeOut");
    }

    public void FadeToLevel(string levelName)
    {
        levelToLoad = levelName;
        animator.ResetTrigger("FadeIn");
        animator.SetTrigger("FadeOut");
    }

    public void FadeIn(Scene scene, LoadSceneMode loadSceneMode)
    {
        animator.ResetTrigger("FadeOut");
        animator.SetTrigger("FadeIn");
    }

    public void OnFadeComplete()
    {
        if (levelToLoad as string != null)
        {
            SceneManager.LoadScene((string)levelToLoad);
        }
        if (levelToLoad as int? != null)
        {
            SceneManager.LoadScene((int)levelToLoad);
        }
    }
}
