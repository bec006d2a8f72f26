/*
 * Holds the text used to share an invitation. Each field starts from a built-in default and is
 * replaced by the value read through DataConnection from config/invites/<key>. Start fetches once,
 * and in debug mode keeps fetching again. SendInvite passes the current HTML text, deep link and
 * title to the native share sheet and logs an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.RemoteConfig;

public class InvitesManager : MonoBehaviour
{
    string[] fireBaseTextPath =
        new string[] {
            "config",
            "invites"
        };
    string titleText = "FIO invite";
    string messageText = "Play DrasaNia! It's awesome!";
    string callToActionText = "Play now!";
    string deepUrl = "https://invite.example/share";
    string htmlText = "Play DrasaNia! It's awesome!\nhttps://invite.example/share";
    /// <summary>
    /// Never fetched, so every share uses this MIME type.
    /// </summary>
    string mimeType = "text/html";

    private void Start()
    {
        retrieveData();
        if (Player.Instance.playerData.debugMode)
        {
            // Fetches again every five seconds after a five-second delay. The method is found by
            // its name, so renaming retrieveData would stop this.
            InvokeRepeating("retrieveData", 5, 5);
        }
    }

    private void retrieveData()
    {
        // Each key is read separately and its callback overwrites one field, so a send before a
        // callback runs uses the current value, which starts as the default.
        IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { fireBaseTextPath[0], fireBaseTextPath[1], "titleText" },
            (bool success, string text) =>
            {
                titleText = text;
            });
        IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { fireBaseTextPath[0], fireBaseTextPath[1], "callToActionText" },
           (bool success, string text) =>
           {
               callToActionText = text;
           });
        IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { fireBaseTextPath[0], fireBaseTextPath[1], "messageText" },
           (bool success, string text) =>
           {
               messageText = text;
           });
        IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { fireBaseTextPath[0], fireBaseTextPath[1], "deepLinkUrl" },
           (bool success, string text) =>
           {
               deepUrl = text;
           });
        IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { fireBaseTextPath[0], fireBaseTextPath[1], "htmlText" },
           (bool success, string text) =>
           {
               htmlText = text;
           });
    }

    public void SendInvite()
    {
        Debug.Log("Sending an invitation...");
        
        // Only htmlText, deepUrl, titleText and mimeType reach the share; messageText and
        // callToActionText are fetched but not passed.
        NativeShare.Share(htmlText,null, deepUrl, titleText, mimeType, true, "select sharing app");

        AdvancedLogger.LogEvent("sharing_action", new Dictionary<string, object>() 
        {
            { "nativeshare", "share" }
        }
        );
    }
}
