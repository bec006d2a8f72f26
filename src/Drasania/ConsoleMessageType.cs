namespace DrasaNia
{
    // The kinds of message the game's Console logs.
    public enum ConsoleMessageType
    {
        Game,
        Flow,
        GUI,
        Input,
        Message,
        Test,
        Facebook,
        Pubnub,
        PubnubExceptions,
        WWW,
        Notifications,
        Mesh,
        Cache,
        MapNav
    }
}
