using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the shooter through the host, as `dotnet run --project host -- shooter` does, and runs
/// host commands, returning what they printed.
/// </summary>
static class Session
{
    /// <summary>The data folder of the last start.</summary>
    public static string Data { get; private set; }

    static string game;

    public static string Start(string prefsJson = null, params string[] options)
    {
        return StartGame("shooter", prefsJson, options);
    }

    /// <summary>Starts a program ("shooter" or "map") on a fresh data folder holding these preferences.</summary>
    public static string StartGame(string program, string prefsJson, string[] options)
    {
        game = program;
        Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Data);
        if (prefsJson != null)
            File.WriteAllText(Path.Combine(Data, "prefs.json"), prefsJson);
        return Restart(options);
    }

    /// <summary>Starts the app again on the last start's data, as a user opening it again.</summary>
    public static string Restart(params string[] options)
    {
        return Capture(() => Assert.True(Program.Start(game, Data, options)));
    }

    /// <summary>Starts and waits past the splash screen's load of Main and its fade-in.</summary>
    public static string StartInMain(string prefsJson = null, params string[] options)
    {
        return Start(prefsJson, options) + Run("wait 17.5");
    }

    /// <summary>
    /// A first start, with the disclaimers accepted, an e-mail sign-up and a username: the user
    /// ends on the main menu.
    /// </summary>
    public static string SignedUp(string email, string password, string username, params string[] options)
    {
        return StartInMain(null, options) + Run("call GlobalGameManager GlobalGameManager.HidedisclaimerGPS",
            "call GlobalGameManager GlobalGameManager.HideDisclaimerReckless", "wait 8",
            "call UIRoot/TacticalUserWarning TacticalNoteUI.OnContinuePressed", "wait 1",
            "type UIRoot/SignUpPage/emailInput " + email, "type UIRoot/SignUpPage/passwordInput " + password,
            "call UIRoot/SignUpPage/coppa Toggle.set_isOn True",
            "call UIRoot/SignUpPage UISignUpPage.OnSignUpButtonPressed", "wait 1",
            "type UIRoot/UsernamePage/UsernameInput " + username, "call UIRoot/UsernamePage UIUsernameRegistrationPage.UsernameCheck",
            "wait 0.5", "call UIRoot/UsernamePage UIUsernameRegistrationPage.UserNameSubmit", "wait 1");
    }

    /// <summary>The text a Text at PATH shows.</summary>
    public static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    /// <summary>Whether the object at PATH is on screen.</summary>
    public static bool Shown(string path)
    {
        return GameObject.Find(path) != null;
    }

    /// <summary>The Realtime Database stand-in's tree, as it keeps it in the data folder.</summary>
    public static JObject Database()
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(Data, "firebase-database.json")));
    }

    public static string Run(params string[] commands)
    {
        return Capture(() =>
        {
            foreach (string command in commands)
                Program.Execute(command);
        });
    }

    /// <summary>Runs the project's code on the main thread, then a frame, returning what it printed.</summary>
    public static string Call(Action action)
    {
        return Capture(() =>
        {
            Engine.RunOnMain(action);
            Engine.Frame();
            Engine.Frame();
        });
    }

    static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
