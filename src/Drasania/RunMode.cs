// How the Main scene starts, stored as an int in the preferences.
public enum RunMode
{
    Signup,
    Game,
    Tutorial
}
