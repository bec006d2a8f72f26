/// <summary>
/// The state of a match or a single-player game.
/// </summary>
public enum GameStates
{
    LOADING,
    PLAYING,
    GHOSTMODE,
    GAMEOVER
}
