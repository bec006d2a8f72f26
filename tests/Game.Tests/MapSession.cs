using DrasaNia;
using UnityEngine;

/// <summary>
/// Starts the map game through the host, as `dotnet run --project host -- map` does, at a place
/// in Trento, and runs host commands, returning what they printed.
/// </summary>
static class MapSession
{
    public const string Location = "46.07,11.12";

    public static string Start(string prefsJson = null, params string[] options)
    {
        return Session.StartGame("map", prefsJson, options.Length > 0 ? options : new[] { "--location", Location }) + Session.Run("wait 0.5");
    }

    /// <summary>A player the server knows, signed up by another client.</summary>
    public static string SignUp(string email, string password, string username, string faction = "human")
    {
        return Session.Run("http POST https://api2.game.example/api/user/signup email=" + email + "&username=" + username
            + "&password=" + password + "&faction=" + faction + "&deviceId=d&lat=46.07&lon=11.12&hash=");
    }

    /// <summary>Signs in on the menu's login panel with the e-mail and password given.</summary>
    public static string LogIn(string email, string password)
    {
        return Session.Run("call UIRoot/MainMenu MainMenuManager.ShowLoginPanel",
            "type UIRoot/MainMenu/loginPanel/emailInput " + email, "type UIRoot/MainMenu/loginPanel/password1Input " + password,
            "call UIRoot/MainMenu/loginPanel SignInPanel.SubmitData", "wait 0.2");
    }

    public static string Label(string path)
    {
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    public static DrasaNia.GameManager GameManager
    {
        get { return Managers.GameManager; }
    }
}
