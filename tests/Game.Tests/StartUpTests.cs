/*
 * Checks start-up behaviour: the splash scene's frame rate and its timed fade into Main, the sound
 * manager applying saved or default volumes, and the guards in FadeManager and the singleton
 * managers. Session.Start takes PlayerPrefs as JSON with ints and floats sections. StartInMain
 * returns the output log, which is searched for sound-engine calls.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartUpTests
{
    [Fact]
    public void SplashLoadsMainAfterFifteenSecondsBehindAFade()
    {
        // BatterySave 0 gives 60 fps, the same value the graphics drag sets in the settings tests.
        Session.Start("{\"ints\":{\"BatterySave\":0}}");
        Session.Run("wait 1");
        Assert.Equal(60, Application.targetFrameRate);

        // At 15.5 s the splash is still shown with the fade partly dark. By 16.5 s Main is loaded
        // with the fade partway back, and a second later the fade is fully clear.
        Session.Run("wait 14.5");
        Assert.Equal("Splash", Session.Run("scene").Trim());
        Assert.InRange(FadeManager.Instance.fadeScreen.color.a, 0.1f, 0.99f);

        Session.Run("wait 1");
        Assert.Equal("Main", Session.Run("scene").Trim());
        Assert.InRange(FadeManager.Instance.fadeScreen.color.a, 0.01f, 0.99f);
        Session.Run("wait 1");
        Assert.Equal(0f, FadeManager.Instance.fadeScreen.color.a);
    }

    [Fact]
    public void SoundManagerAppliesTheSavedSoundSettings()
    {
        string output = Session.StartInMain("{\"ints\":{\"Sound\":0},\"floats\":{\"SFX\":40,\"BGM\":70}}");

        Assert.Contains("AkSoundEngine.SetRTPCValue Volume 0", output);
        Assert.Contains("AkSoundEngine.SetRTPCValue VolumeSFX 40", output);
        Assert.Contains("AkSoundEngine.SetRTPCValue VolumeBGM 70", output);
    }

    [Fact]
    public void SoundManagerDefaultsToFullVolumeWithoutSavedSettings()
    {
        string output = Session.StartInMain();

        Assert.Contains("AkSoundEngine.SetRTPCValue Volume 100", output);
        Assert.Contains("AkSoundEngine.SetRTPCValue VolumeSFX 100", output);
    }

    [Fact]
    public void SecondFadeOutDuringAFadeOutIsIgnored()
    {
        Session.StartInMain();
        int first = 0, second = 0;

        // The second FadeOut arrives while the first is running, so its callback has not fired
        // even after 1.5 s.
        FadeManager.Instance.FadeOut(() => first++);
        FadeManager.Instance.FadeOut(() => second++);
        Session.Run("wait 1.5");

        Assert.Equal(1, first);
        Assert.Equal(0, second);
    }

    [Fact]
    public void SecondSingletonInstanceDestroysItself()
    {
        Session.StartInMain();
        PageManager kept = PageManager.Instance;

        // A second PageManager is destroyed within 0.1 s and the existing Instance stays. Unity's
        // overloaded == reports a destroyed object as null.
        GameObject second = new GameObject("PageManager");
        second.AddComponent<PageManager>();
        Session.Run("wait 0.1");

        Assert.True(second == null);
        Assert.Same(kept, PageManager.Instance);
    }
}
