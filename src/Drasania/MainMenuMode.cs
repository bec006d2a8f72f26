namespace DrasaNia
{
    // What the Menu scene shows: the options or the login.
    public enum MainMenuMode
    {
        Options,
        Login
    }
}
