/*
 * Fades a full-screen black Image in and out by tweening its alpha with DOTween, and fades back to
 * clear after every scene load. A fade-out goes from 0 (clear) to 1 (opaque), and a fade-in goes
 * the other way. Unless OverlapFade is set, a request is ignored while the previous tween of the
 * same direction is still playing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Prefab("FadeManager")]
public class FadeManager : IZSingleton<FadeManager>
{
    //FadeScreen mono.
    public Image fadeScreen;
    private Tween fout;
    private Tween fin;

    public override void OnAwake()
    {
        // Persistent and subscribed to sceneLoaded, so each newly loaded scene starts with a
        // one-second fade-in.
        isPersistent = true;
        //regist SceneLoaded delegate
        SceneManager.sceneLoaded += SceneLoaded;
    }

    //execute whennew Scene is Loaded
    private void SceneLoaded(Scene scene, LoadSceneMode loadscenemode)
    {
        FadeIn();
    }

    public void FadeOut(System.Action FadeOutComplete, float duration = 1f, bool OverlapFade = false)
    {
        // Only the fade-out tween is checked, so a fade-out can start while a fade-in is still
        // running.
        if (!OverlapFade && fout != null && fout.IsPlaying())
        {
            return;
        }
        fout = DG.Tweening.DOTween
            .To(x => SetAttribute(x), 0, 1, duration)
            .OnComplete(() => { FadeOutComplete(); });
    }

    public void FadeIn(float duration = 1f, bool OverlapFade = false)
    {
        if (!OverlapFade && fin != null && fin.IsPlaying())
        {
            return;
        }
        fin = DG.Tweening.DOTween.To(x => SetAttribute(x), 1, 0, duration);
    }

    public void FadeIn(System.Action FadeInComplete, float duration = 1f, bool OverlapFade = false)
    {
        if (!OverlapFade && fin != null && fin.IsPlaying())
        {
            return;
        }
        fin = DG.Tweening.DOTween
            .To(x => SetAttribute(x), 1, 0, duration)
              .OnComplete(() => { FadeInComplete(); });
    }

    private void SetAttribute(float value)
    {
        // Colour stays black; only alpha changes, so 0 leaves the screen visible and 1 covers it.
        fadeScreen.color = new Color(0, 0, 0, value);
    }
}
