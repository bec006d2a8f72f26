/*
 * Runs the single-player drone mode end to end: the tutorial and scene loads, the drone config
 * read from the back end, firing, wave results, the player's death with saved stats, and quitting
 * a match. InDroneScene writes one drone level into the database config, then goes from the main
 * menu through the tutorial into the drone scene. Its attack value decides whether the player
 * survives the first wave.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class DroneTests
{
    [Fact]
    public void SinglePlayerOpensTheDroneTutorialAndBeginLoadsTheDroneScene()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnSinglePlayerPressed", "wait 3");
        Assert.Equal(Global.DroneTutorial, Session.Run("scene").Trim());
        Assert.True(Session.Shown("UIRoot/DroneTutorial"));

        string log = Session.Run("call UIRoot/DroneTutorial UIDroneTutorialPage.OnBeginPressed", "wait 3");
        Assert.Contains("Analytics event game_drone {action: gamestarted", log);
        Assert.Equal(Global.DroneScene, Session.Run("scene").Trim());
    }

    /// <summary>A signed-up user in the drone scene, a drone level set in the back end's config.</summary>
    static string InDroneScene(int attack = 10)
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        // The config is written before single player is pressed, so the scene starts with it. With
        // attack 10 the player lives through the first wave; with 150 the player is killed.
        return Session.Run("db config/drones/Drone0 {\"maxLife\":7,\"maxShield\":2,\"scoreRewards\":10,\"healthRewards\":5,\"clipRewards\":1,\"idleDuration\":4,\"chargeDuration\":3,\"attackValue\":" + attack + ",\"baseZDistance\":2,\"baseYDistance\":0}",
            "call UIRoot/MainMenu/FightTab UIFightPage.OnSinglePlayerPressed", "wait 3", "call UIRoot/DroneTutorial UIDroneTutorialPage.OnBeginPressed", "wait 3");
    }

    [Fact]
    public void TheGameReadsTheDroneConfigArmsTheAssaultClassAndPlaysAfterTheCountdown()
    {
        InDroneScene();
        // The config's maxLife and idleDuration come through as 7 and 4. The game stays loading
        // until the countdown ends, within 16 seconds.
        Assert.Equal(7, DroneSettings.maxLife[0]);
        Assert.Equal(4, DroneSettings.idleDuration[1]);
        Assert.True(Session.Shown("GameCamera/AssaultRifle(Clone)"));
        Assert.Equal(2, DroneGameManager.playerManager.mWeaponManager.Length);
        Assert.Equal(GameStates.LOADING, DroneGameManager.Instance.gameState);

        Session.Run("wait 16");
        Assert.Equal(GameStates.PLAYING, DroneGameManager.Instance.gameState);
        Assert.StartsWith("00:0", Session.Text("IngameHud/timer"));
    }

    [Fact]
    public void FireKillsTheDroneWhoseShotLowersArmourAndTheWaveResultLeadsToTheNextWave()
    {
        InDroneScene();
        Session.Run("wait 30");
        Assert.True(int.Parse(Session.Text("IngameHud/armor")) < 100);

        // The kill's reward comes with the death clip, and the dead drone shoots no more.
        string log = Session.Run("call IngameHud/shootButton HudButton.OnMouseDown", "aim Drone0(Clone)/drone");
        // Polls in 0.1-second steps, at most 600 times (60 seconds), until the explosion is
        // logged. log is replaced on each pass, so only the latest wait's output is searched.
        for (int i = 0; i < 600 && !log.Contains("DroneExplosion"); i++)
            log = Session.Run("wait 0.1");
        Session.Run("wait 0.5");
        Assert.Equal(10, DroneGameManager.Instance.currentScore);
        string armor = Session.Text("IngameHud/armor");
        Session.Run("call IngameHud/shootButton HudButton.OnMouseUp", "wait 3");
        Assert.Equal(armor, Session.Text("IngameHud/armor"));
        Session.Run("wait 12");
        Assert.False(Session.Shown("Drone0(Clone)"));

        // The first wave's one drone scored its reward, 10, and the wave's result added its bonus:
        // 10 a kill and 5 a clip left.
        int bonus = int.Parse(Session.Text("DroneGameManager/waveResult/finalBonusScore"));
        // A bonus of 25 passes: 25 less 10 is 15, three clips left, and the score is then 35.
        Assert.Equal(0, (bonus - 10) % 5);
        Assert.Equal(10 + bonus, DroneGameManager.Instance.currentScore);

        // Continue moves to wave 2, which brings the drone back.
        Session.Run("call DroneGameManager/waveResult WaveResult.ContinueWave", "wait 10");
        Assert.Equal(2, DroneGameManager.Instance.currentLevel);
        Assert.True(Session.Shown("Drone0(Clone)"));
    }

    [Fact]
    public void ThePlayersDeathKeepsTheStatsShowsTheResultAndContinueStartsANewGame()
    {
        InDroneScene(150);
        Session.Run("wait 60");
        Assert.Equal(Global.DroneResult, Session.Run("scene").Trim());
        // Takes the first game record under the user's drone stats; its duration must equal the
        // stop time less the start time.
        JProperty stats = (JProperty)Session.Database()["droneStats"][Auth.Instance.UserId].First;
        Assert.Equal(1, (int)stats.Value["levelReached"]);
        Assert.Equal((long)stats.Value["stopTime"] - (long)stats.Value["startTime"], (long)stats.Value["gameDuration"]);
        Assert.True(PlayerPrefs.GetInt("DroneFight_Time") > 0);
        Assert.Equal("YOU REACHED WAVE 1", Session.Text("UIRoot/DroneResultPage/levelReachedText"));
        // The score is reported to the signed-in Play Games account, which shows the scores button.
        Assert.True(Session.Shown("UIRoot/DroneResultPage/scoresButton"));

        // The new game must reach playing with no IngameHud error in the log.
        string log = Session.Run("call UIRoot/DroneResultPage UIDroneResultPage.OnContinuePressed", "wait 1", "call UIRoot/DroneTutorialPage UIDroneTutorialPage.OnBeginPressed", "wait 20");
        Assert.Equal(Global.DroneScene, Session.Run("scene").Trim());
        Assert.DoesNotContain("at IngameHud", log);
        Assert.Equal(GameStates.PLAYING, DroneGameManager.Instance.gameState);
    }

    [Fact]
    public void LeavingFromTheInMatchMenuGoesBackToMain()
    {
        InDroneScene();
        // Quitting from the in-match menu logs End Drone and loads the main scene.
        string log = Session.Run("wait 16", "call IngameHud IngameHud.ShowProfileMenu", "wait 0.5", "call PopupManager/ProfileMenu InGameProfileMenu.QuitMatch", "wait 3");
        Assert.Contains("End Drone", log);
        Assert.Equal(Global.FPSMainSceneName, Session.Run("scene").Trim());
    }
}
