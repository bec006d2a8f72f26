using System;
using System.IO;
using Xunit;

// The engine stand-in is one world per process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the shooter through the host, as `dotnet run --project host -- shooter` does, and runs
/// host commands, returning what they printed.
/// </summary>
static class Session
{
    public static string Start(string prefsJson = null)
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        if (prefsJson != null)
            File.WriteAllText(Path.Combine(data, "prefs.json"), prefsJson);
        return Capture(() => Assert.True(Program.Start("shooter", data)));
    }

    /// <summary>Starts and waits past the splash screen's load of Main and its fade-in.</summary>
    public static string StartInMain(string prefsJson = null)
    {
        return Start(prefsJson) + Run("wait 17.5");
    }

    public static string Run(params string[] commands)
    {
        return Capture(() =>
        {
            foreach (string command in commands)
                Program.Execute(command);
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
