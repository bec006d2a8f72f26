using Firebase.Database;

public static class Utilities
{
    /// <summary>
    /// The path of a database reference from the root, such as "/usersPublic/uid".
    /// </summary>
    public static string GetPath(this DatabaseReference reference)
    {
        string path = "";
        for (DatabaseReference node = reference; node != null && node.Key != null; node = node.Parent)
        {
            path = "/" + node.Key + path;
        }
        return path.Length > 0 ? path : "/";
    }
}
