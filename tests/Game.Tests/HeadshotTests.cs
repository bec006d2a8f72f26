/*
 * Plays the headshot mini game through Session commands, from the main menu button and tutorial
 * into the game scene and its results scene. Begin signs a user up with extra options such as
 * --face or --camera and starts the game; Shoot holds the shoot button for a given number of
 * seconds and releases it. The tests read score, multiplier and timer labels from the HUD, call
 * HeadshotPlayerManager methods directly to control hits and misses, and check the values
 * UpdateScore writes to PlayerPrefs. The worked numbers all use 15 points per headshot times the
 * current multiplier.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class HeadshotTests
{
    /// <summary>
    /// Image given to the --camera option so the camera preview has a fixed picture to show.
    /// </summary>
    static readonly string NoCodeImage = Path.Combine(System.AppContext.BaseDirectory, "data", "no-code.png");

    /// <summary>A signed-up user from the main menu's headshot button through the tutorial into the game.</summary>
    static string Begin(params string[] options)
    {
        Session.SignedUp("ann@x.io", "secret12", "ann", options);
        return Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnHeadshotGamePressed", "wait 3",
            "call UIRoot/HeadshotTutorialPage UIHeadshotTutorialPage.OnBeginPressed", "wait 3");
    }

    static string Shoot(float seconds)
    {
        // Holds the shoot button down for the given seconds, then releases it and waits one more
        // second so the last shot is counted before any assert.
        return Session.Run("call IngameHud/shootButton HudButton.OnMouseDown", "wait " + seconds, "call IngameHud/shootButton HudButton.OnMouseUp", "wait 1");
    }

    [Fact]
    public void MainMenuOpensTheHeadshotTutorialAndBeginStartsTheGame()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        string log = Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnHeadshotGamePressed", "wait 3");
        Assert.Contains("Analytics event game_headshot {action: buttonpressed", log);
        // The scene command returns the active scene name; trimming removes the line end of the
        // log output.
        Assert.Equal(Global.HeadshotTutorial, Session.Run("scene").Trim());
        Assert.True(Session.Shown("UIRoot/HeadshotTutorialPage"));

        log = Session.Run("call UIRoot/HeadshotTutorialPage UIHeadshotTutorialPage.OnBeginPressed", "wait 3");
        Assert.Contains("Analytics event game_headshot {action: gamestarted", log);
        Assert.Equal(Global.HeadshotGameScene, Session.Run("scene").Trim());
    }

    [Fact]
    public void AShotWithAFaceInViewScoresAHeadshotAndOneWithoutIsAMiss()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann", "--face");
        // Debug mode is switched on before the game starts so it applies to this run.
        Session.Call(() => Player.Instance.playerData.debugMode = true);
        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnHeadshotGamePressed", "wait 3",
            "call UIRoot/HeadshotTutorialPage UIHeadshotTutorialPage.OnBeginPressed", "wait 3");
        Assert.Equal(6, HeadshotGameManager.playerManager.mWeaponManager.Length);
        Session.Run("wait 7");
        // The timer label stays empty for the first seven seconds of the game, then counts down
        // from two minutes, so at twelve seconds it reads 01:5x.
        Assert.Equal("", Session.Text("IngameHud/timer"));
        Session.Run("wait 5");
        Assert.StartsWith("01:5", Session.Text("IngameHud/timer"));
        // The headshot marker is green while the --face option has a face in view and turns red
        // once face off is sent.
        Assert.Equal(Color.green, GameObject.Find("IngameHud/HeadShotMarker").GetComponent<UnityEngine.UI.Image>().color);

        // Ten headshots at x1 (15 each), the eleventh at x2.
        Shoot(6);
        Assert.Equal("SCORE:<color=#00ddff>000210</color>", Session.Text("IngameHud/ScoreTracker"));
        Assert.Equal("X2", Session.Text("IngameHud/MultiplierTracker"));

        Session.Run("face off", "wait 0.5");
        Assert.Equal(Color.red, GameObject.Find("IngameHud/HeadShotMarker").GetComponent<UnityEngine.UI.Image>().color);
        Shoot(1);
        Assert.Equal("SCORE:<color=#00ddff>000210</color>", Session.Text("IngameHud/ScoreTracker"));
        // The miss with no face resets the multiplier, so its label is empty while the score stays
        // at 210.
        Assert.Equal("", Session.Text("IngameHud/MultiplierTracker"));

        // Each swipe brings the next of the six weapons, the last one put away.
        Session.Run("swipe IngameHud/weaponAnimator 200", "wait 1", "swipe IngameHud/weaponAnimator -200", "wait 1");
        Assert.True(Session.Shown("GameCamera/Shotgun(Clone)"));
        Assert.False(Session.Shown("GameCamera/Sniper(Clone)"));
        Assert.False(Session.Shown("GameCamera/AssaultRifle(Clone)"));
    }

    [Fact]
    public void TheEndStoresTheScoresTheResultsShowThemAndLeadBackToMain()
    {
        Begin("--face");
        // The localized banner_url value is what the results page's buy-now button opens.
        Session.Run("db config/localization/English/banner_url \"https://shop.game.example/blaster\"", "wait 9");
        Shoot(2);
        Session.Run("face off");
        Shoot(1);
        // The 125-second wait outlasts the two-minute game, which then loads the results scene on
        // its own.
        Session.Run("wait 125");
        Assert.Equal(Global.HeadshotResults, Session.Run("scene").Trim());
        // Every asserted number follows from four headshots at x1: 4 × 15 = 60 points, and 4 hits
        // over 6 shots gives 67% accuracy.
        Assert.Equal(60, PlayerPrefs.GetInt("CurrentScore"));
        Assert.Equal(60, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal("Headshots: 4", Session.Text("UIRoot/HeadshotResultPage/headshots"));
        Assert.Equal("Max Multiplier: X1", Session.Text("UIRoot/HeadshotResultPage/multiplier"));
        Assert.Equal("Accuracy: 67%", Session.Text("UIRoot/HeadshotResultPage/accuracy"));
        Assert.Equal("Best score: 60", Session.Text("UIRoot/HeadshotResultPage/bestScore"));
        Assert.Contains("Application.OpenURL https://shop.game.example/blaster", Session.Run("call UIRoot/HeadshotResultPage UIHeadshotResultPage.OnBuyNowClick"));

        Session.Run("call UIRoot/HeadshotResultPage UIHeadshotResultPage.OnContinuePressed", "wait 1");
        Assert.True(Session.Shown("UIRoot/HeadshotTutorialPage"));
        Session.Run("call UIRoot/HeadshotTutorialPage UIHeadshotTutorialPage.OnBackButtonPressed", "wait 3");
        Assert.Equal(Global.FPSMainSceneName, Session.Run("scene").Trim());
    }

    [Fact]
    public void TheCameraPreviewShowsTheCameraAndMovesWithTheAim()
    {
        Begin("--camera", NoCodeImage);
        Session.Run("wait 9");
        CameraPreview preview = Object.FindObjectOfType<CameraPreview>();
        // The preview texture is 320 pixels wide, and -1 is the luminance value reported here with
        // the fixed image.
        Assert.Equal(320, preview.GetPreviewTexture().width);
        Assert.True(preview.GetBrightness() > 0);
        Assert.Equal(-1f, preview.GetCameraLuminance());

        Session.Run("call IngameHud/shootButton HudButton.OnMouseDown", "wait 1");
        // While the shoot button is held the weapon aims, which shifts the preview by a relative
        // offset of about 0.047 and zooms in beyond 1.
        Assert.Equal(0.047f, preview.mVOffsetRelative, 3);
        Assert.True(preview.GetCurrentZoomLevel() > 1);
        // Released, the weapon leaves aim: the preview is back.
        Session.Run("call IngameHud/shootButton HudButton.OnMouseUp", "wait 2");
        Assert.Equal(0f, preview.mVOffsetRelative, 3);
        Assert.Equal(1f, preview.GetCurrentZoomLevel());
    }

    [Fact]
    public void TheMultiplierRisesEveryTenTimesItsValueInHeadshotsUpToEightAndAMissResetsIt()
    {
        Begin();
        HeadshotPlayerManager player = HeadshotGameManager.playerManager;
        int score = 0;
        for (int multiplier = 1; multiplier <= 7; multiplier++)
        {
            Session.Call(() =>
            {
                // Inside this loop 10 × multiplier − 1 hits leave the multiplier unchanged; the
                // next single hit raises it by one.
                for (int hit = 1; hit < 10 * multiplier; hit++)
                    player.mainPlayerShotSomeone(15);
            });
            // Each step adds 15 × m × (10m − 1) + 15 × m = 150 × m² points, so step 1 gives 150
            // and step 2 brings the total to 750.
            score += 15 * multiplier * (10 * multiplier - 1);
            Assert.Equal(multiplier, HeadshotGameManager.Instance.Multiplier);
            Session.Call(() => player.mainPlayerShotSomeone(15));
            score += 15 * multiplier;
            Assert.Equal(multiplier + 1, HeadshotGameManager.Instance.Multiplier);
            Assert.Equal(score, HeadshotGameManager.Instance.Score);
        }
        // After step 7 the multiplier is 8, and a hundred more hits leave it at 8, the cap.
        Session.Call(() =>
        {
            for (int hit = 0; hit < 100; hit++)
                player.mainPlayerShotSomeone(15);
        });
        Assert.Equal(8, HeadshotGameManager.Instance.Multiplier);
        Assert.Equal("X8", Session.Text("IngameHud/MultiplierTracker"));

        // A miss drops the multiplier straight back to 1, but UpdateScore still stores 8 as
        // MaxMultiplier, the highest value reached.
        Session.Call(() => player.miss());
        Assert.Equal(1, HeadshotGameManager.Instance.Multiplier);
        Session.Call(() => player.UpdateScore());
        Assert.Equal(8, PlayerPrefs.GetInt("MaxMultiplier"));
    }

    [Fact]
    public void TheStoredScoresKeepTheBestScoreAndTheAccuracyIsHeadshotsOverShots()
    {
        Begin();
        HeadshotPlayerManager player = HeadshotGameManager.playerManager;
        // With no shots fired, UpdateScore stores 0 for the best score and 0 for accuracy instead
        // of dividing by zero shots.
        Session.Call(() => player.UpdateScore());
        Assert.Equal(0, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("CurrentAccuracy"));

        Session.Call(() =>
        {
            for (int shot = 0; shot < 4; shot++)
                player.firebullet();
            for (int hit = 0; hit < 3; hit++)
                player.mainPlayerShotSomeone(15);
            player.UpdateScore();
        });
        Assert.Equal(45, PlayerPrefs.GetInt("BestScore"));
        // Accuracy is headshots over shots fired: 3 hits over 4 bullets is 0.75, and the score is
        // 3 × 15 = 45.
        Assert.Equal(0.75f, PlayerPrefs.GetFloat("CurrentAccuracy"));
        Assert.Equal(3, PlayerPrefs.GetInt("TotalHeadShots"));

        Session.Call(() =>
        {
            // A stored best of 100 is above the new score of 45, so UpdateScore keeps 100 and
            // writes 45 only as CurrentScore.
            PlayerPrefs.SetInt("BestScore", 100);
            player.UpdateScore();
        });
        Assert.Equal(100, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal(45, PlayerPrefs.GetInt("CurrentScore"));
    }
}
