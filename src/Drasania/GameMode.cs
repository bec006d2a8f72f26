namespace DrasaNia
{
    // What the Main scene is doing.
    public enum GameMode
    {
        None,
        Menus,
        Game,
        Tutorial,
        EndOfGame
    }
}
