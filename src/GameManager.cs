using UnityEngine;

/// <summary>
/// Manager of the multiplayer match, beside HeadshotGameManager and DroneGameManager.
/// </summary>
public class GameManager : IZSingleton<GameManager>
{
    /// <summary>
    /// The local player's PlayerManager. Typed dynamic until PlayerManager.cs is in the build.
    /// </summary>
    public static dynamic playerManager;

    public GameStates gameState;
    public DataEntities.MatchRules matchRules;
    public string ownerId;
}
