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
}
