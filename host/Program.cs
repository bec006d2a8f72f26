// The start: registers the chosen program's scenes (the build's scene list, in build order),
// loads scene 0, then runs frames and a user's commands from standard input, one a line.
// What a scene held in the editor is built here: its objects and components, with the few
// serialized values the code reads; the stand-in fills the other fields with blank objects.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string game = args.FirstOrDefault(a => !a.StartsWith("--"));
        string data = null;
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--data")
                data = args[i + 1];
        }
        if (game != "shooter" && game != "map")
        {
            Console.Error.WriteLine("usage: Host shooter|map [--data DIR]");
            return 2;
        }
        if (!Start(game, data ?? Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"))))
            return 1;
        string line;
        while ((line = Console.ReadLine()) != null && Execute(line))
        {
        }
        Engine.Quit();
        return 0;
    }

    /// <summary>Clears the world, registers the program's scenes and loads scene 0.</summary>
    public static bool Start(string game, string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        Engine.Reset(dataPath);
        if (game == "shooter")
            RegisterShooterScenes();
        if (SceneManager.sceneCountInBuildSettings == 0)
        {
            Console.Error.WriteLine(game + ": no scenes are in the build yet");
            return false;
        }
        Engine.LoadScene(0);
        return true;
    }

    /// <summary>Runs one command; false when it is "quit".</summary>
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "call":
                string[] parts = rest.Split(' ', 3);
                Call(parts[0], parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : null);
                break;
            case "type":
                string[] typed = rest.Split(' ', 2);
                Type(typed[0], typed.Length > 1 ? typed[1] : "");
                break;
            case "tree":
                Console.Out.Write(Tree());
                break;
            case "scene":
                Console.Out.WriteLine(SceneManager.GetActiveScene().name);
                break;
            case "quit":
                return false;
            default:
                Console.Out.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }

    public static void Wait(float seconds)
    {
        int frames = (int)Math.Round(seconds / Engine.FrameTime);
        for (int i = 0; i < frames; i++)
            Engine.Frame();
    }

    /// <summary>
    /// What a button wired to Component.Method does: the method runs with the argument, if any,
    /// converted to its parameter's type. A path of members ("Button.onClick.Invoke") reaches a
    /// method of a field. One frame then runs, as a click takes place in a frame.
    /// </summary>
    static void Call(string path, string member, string arg)
    {
        GameObject go = GameObject.Find(path);
        string[] names = member.Split('.');
        object target = go == null ? null : go.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == go && c.GetType().Name == names[0]);
        for (int i = 1; i < names.Length - 1 && target != null; i++)
        {
            MemberInfo m = target.GetType().GetMember(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault();
            target = m is FieldInfo f ? f.GetValue(target) : (m as PropertyInfo)?.GetValue(target);
        }
        int argCount = arg == null ? 0 : 1;
        MethodInfo method = target?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.Name == names.Last() && m.GetParameters().Length >= argCount && m.GetParameters().Skip(argCount).All(p => p.IsOptional))
            .OrderBy(m => m.GetParameters().Length)
            .FirstOrDefault();
        if (method == null)
        {
            Console.Out.WriteLine("call: no " + member + " on an active " + path);
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = parameters.Select((p, i) => i < argCount ? Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
        try
        {
            Engine.RunOnMain(() => method.Invoke(target, values));
        }
        catch (TargetInvocationException e)
        {
            Engine.LogException(e.InnerException);
        }
        Engine.Frame();
    }

    static object Convert(string text, System.Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>What typing into the input field at PATH does.</summary>
    static void Type(string path, string text)
    {
        GameObject go = GameObject.Find(path);
        Component input = go?.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == go && (c.GetType().Name == "InputField" || c.GetType().Name == "UIInput"));
        PropertyInfo property = input?.GetType().GetProperty(input.GetType().Name == "UIInput" ? "value" : "text");
        if (property == null)
        {
            Console.Out.WriteLine("type: no input field at " + path);
            return;
        }
        Engine.RunOnMain(() => property.SetValue(input, text));
        Engine.Frame();
    }

    /// <summary>The active objects, indented by depth, with their components and the texts they show.</summary>
    public static string Tree()
    {
        StringBuilder text = new StringBuilder();
        foreach (GameObject root in Engine.Roots().Where(g => g.activeSelf))
            Describe(root, 0, text);
        return text.ToString();
    }

    static void Describe(GameObject go, int depth, StringBuilder text)
    {
        string[] components = go.GetComponentsInChildren<Component>(true)
            .Where(c => c.gameObject == go && !(c is Transform))
            .Select(c => c is Text t ? "Text \"" + t.text + "\"" : c is Graphic g && g.color.a < 1 ? c.GetType().Name + " alpha " + g.color.a.ToString("F2", CultureInfo.InvariantCulture) : c.GetType().Name)
            .ToArray();
        text.Append(new string(' ', depth * 2)).Append(go.name);
        if (components.Length > 0)
            text.Append(" [").Append(string.Join(", ", components)).Append(']');
        text.AppendLine();
        foreach (GameObject child in Engine.Tree(go).Skip(1).Where(c => c.transform.parent == go.transform && c.activeSelf))
            Describe(child, depth + 1, text);
    }

    static GameObject Make(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    static T Make<T>(string name, GameObject parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>The shooter's scenes, in build order.</summary>
    static void RegisterShooterScenes()
    {
        Engine.RegisterScene(Global.splashSceneName, () =>
        {
            Make<loadmain>("loadmain");
            GameObject canvas = Make("Canvas");
            Make<Text>("Version", canvas).gameObject.AddComponent<getVersion>();
            Make<Image>("Spinner", canvas).gameObject.AddComponent<spinnerBehaviourScript>().rotspeed = -180;
        });
        Engine.RegisterScene(Global.FPSMainSceneName, () =>
        {
            GameObject root = Make("UIRoot");
            root.tag = Global.uiRootTag;
            root.AddComponent<ClickSoundManager>();
            Make<UILoginSelectionPage>("LoginSelectionPage", root).showOnStart = true;
            Make<UIAddInceptorPage>("AddInceptorPage", root);
            Make<UIPairingFailurePage>("PairingFailurePage", root);
            Make<UITakePicturePage>("TakePicturePage", root);
            Make<UIVXNotificationHandler>("NotificationBar", root);
            Make<PageManager>("PageManager");
            PopupManager popups = Make<PopupManager>("PopupManager");
            popups.customPopups = new[] { "DisclaimerLocation", "DisclaimerReckless" }.Select(n => Make(n, popups.gameObject)).ToList();
            popups.customPopups.ForEach(p => p.SetActive(false));
            Make<SoundManager>("SoundManager");
        });
        Engine.RegisterScene(Global.FPSMatchConfigurationSceneName, () =>
        {
            Make("UIRoot").tag = Global.uiRootTag;
        });
    }
}
