/// <summary>
/// Holds string and number constants in one place: scene names, UI tags, popup names, an editor
/// player id string, map zoom values, key strings and a server endpoint. It has no behavior; other
/// code reads these static fields directly.
/// </summary>
public class Global
{
    #region Scenes

    /// <summary>
    /// The readonly fields are fixed once the type initializes. The plain static fields further
    /// down can be reassigned by any code, and the change is seen process-wide.
    /// </summary>
    public static readonly string uiRootTag = "UIRoot";
    public static readonly string uiPopupPanelTag = "UIPopupPanel";

    public static readonly string popupText = "TextPopup";
    public static readonly string popupTextAndButtons = "TextAndButtonsPopup";

    public static readonly string FPSLobbyConfigurationSceneName = "LobbyScene";
    public static readonly string FPSMainSceneName = "Main";
    public static readonly string FPSMatchConfigurationSceneName = "FPSMatchConfig_mapbox";
    public static readonly string FPSQuickMatchSceneName = "FPSGame";
    public static readonly string FPSResetScene = "ResetScene";
    public static readonly string splashSceneName = "Splash";
    public static readonly string menuSceneName = "MainMenu";
    public static readonly string leaderboardsSceneName = "Leaderboards";
    public static readonly string teamLeaderboardsSceneName = "TeamLeaderboards";
    public static readonly string mapSceneName = "GameMap";
    public static readonly string FPSSceneName = "FpsHostConfigurationScene";
    public static readonly string FPSLobbySceneName = "FpsLobbyScene";
    public static readonly string FPSGameSceneName = "GameScene";
    public static readonly string FPSGameSceneIOSName = "GameSceneIOS";

    // --------- HEADSHOT REF
    public static string HeadshotTutorial = "HeadshotTutorial";
    /// <summary>
    /// Unlike the readonly scene names above, these headshot and drone entries are mutable.
    /// </summary>
    public static string HeadshotGameScene = "HeadshotGameScene";
    public static string HeadshotResults = "HeadshotResults";

    // --------- DRONE REF
    public static string DroneTutorial = "DroneTutorial";
    public static string DroneScene = "DroneScene";
    public static string DroneResult = "DroneResult";
    public static readonly string DroneSceneName = "Drone";

    // --------- INCEPTOR CONFIGURATION REF
    public static readonly string InceptorConfigurationSceneName = "InceptorConfigurationScene";


    #endregion
    #region Editor Player Id

    public static string editorPlayerId = "EDITOR_PLAYER_ID";
    #endregion
    #region Map Data

    /// <summary>
    /// Independent of zoomLevel below, and neither is derived from the other, so editing one leaves
    /// the other at its own value (15 and 17 here).
    /// </summary>
    public static string zoomLevelString = "15";
    public static int zoomLevel = 17;
    #endregion
    #region Keys

    /// <summary>
    /// Plain mutable strings; reassigning one changes it for every later reader.
    /// </summary>
    public static string usersPublic = "usersPublic";
    public static string usersPrivate = "usersPrivate";
    public static string basesPublic = "basesPublic";
    public static string basesPrivate = "basesPrivate";
    public static string mapDataString = "mapData";
    public static string basesString = "bases";
    public static string usersString = "users";
    //Used for GPS tracking
    public static string firstLocation = "firstLocation";
    public static string lastLocation = "lastLocation";
    public static string online = "online";

    public static string facebookConnected = "facebookConnected";
    public static string playerIDs = "playerIDs";
    #endregion
    #region Server Key

    /// <summary>
    /// Scheme, host and port are held in one string. Because the field is mutable, a runtime
    /// reassignment affects every caller that reads it afterward.
    /// </summary>
    public static string serverAddsress = "https://game-server.example:443";
    #endregion
}
