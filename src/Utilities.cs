using Firebase.Database;

public static class Utilities
{
    /// <summary>
    /// The path of a database reference from the root, between slashes: "/usersPublic/uid/", and
    /// "/" for the root.
    /// </summary>
    public static string GetPath(this DatabaseReference reference)
    {
        string path = "/";
        for (DatabaseReference node = reference; node != null && node.Key != null; node = node.Parent)
        {
            path = "/" + node.Key + path;
        }
        return path;
    }
}
