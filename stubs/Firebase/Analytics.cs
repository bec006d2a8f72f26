// Stand-in for Firebase Analytics: a file imports it and calls nothing from it.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
    }
}
