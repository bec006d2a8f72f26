// Stand-in for the native share plugin (the phone's share sheet, a device): prints what would be shared.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Debug.Log("NativeShare.Share subject \"" + subject + "\" body \"" + body + "\" url " + url + " file " + (filePath ?? "none") + " (" + mimeType + (chooser ? ", chooser \"" + chooserText + "\")" : ")"));
    }
}
