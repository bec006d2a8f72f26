// The start: registers the chosen program's scenes (the build's scene list, in build order),
// loads scene 0, then runs frames and a user's commands from standard input, one a line.
// What a scene held in the editor is built here: its objects and components, with the few
// serialized values the code reads; the stand-in fills the other fields with blank objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Facebook.Unity;
using Firebase.Database;
using GooglePlayGames;
using Mapbox.Unity.Location;
using startechplus.ble;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string game = args.FirstOrDefault(a => !a.StartsWith("--"));
        string data = null;
        // Only an index with a following element is checked, so args[i + 1] is always in range. A
        // trailing "--data" with no value is ignored. When "--data" appears twice, the later value
        // wins.
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--data")
                data = args[i + 1];
        }
        // A missing game name leaves game null, which also fails this test. The usage text goes to
        // standard error and the process exits with 2. The game name must come before any option
        // that takes a value: in "--data d shooter" the first word without "--" is "d".
        if (game != "shooter" && game != "map")
        {
            Console.Error.WriteLine("usage: Host shooter|map [--data DIR] [--location LAT,LON] [--facebook ID,NAME,EMAIL] [--facebook-friends \"ID,NAME,IMAGE;...\"] [--tiles DIR] [--blaster NAME] [--camera IMAGE] [--face] [--gallery IMAGE] [--capture] [--contacts \"NAME <EMAIL>;...\"] [--scene NAME]");
            return 2;
        }
        // Without "--data", each run gets a new uniquely named temporary directory, so nothing
        // saved by an earlier run is seen. All of args, game name included, is passed as options,
        // and Option looks values up in it.
        if (!Start(game, data ?? Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N")), args))
            return 1;
        string line;
        // The loop ends on a "quit" command, at the end of standard input, or once a script has
        // asked to quit. That last flag is tested first, so no further line is read after a
        // command makes a script quit.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null && Execute(line))
        {
        }
        // Every way out of the loop reaches Engine.Quit before the process returns 0.
        Engine.Quit();
        return 0;
    }

    /// <summary>
    /// Clears the world, sets up the phone from the options (where it is, the Facebook account
    /// it is logged into, the blaster in reach), registers the program's scenes, loads scene 0 and
    /// runs its first frame (the scripts' Start), as the phone does before the user can tap.
    /// </summary>
    public static bool Start(string game, string dataPath, params string[] options)
    {
        // CreateDirectory does nothing when the directory already exists, so the same --data
        // directory can be reused across starts.
        Directory.CreateDirectory(dataPath);
        Blaster.BlasterInReach(null);
        // The device settings below are applied after the world reset and the restore of the
        // scripts' statics. Neither step can then overwrite them for this start.
        Engine.Reset(dataPath);
        ResetStatics();
        // Splitting into at most three parts keeps every further comma inside the email part:
        // "ID,NAME,EMAIL" gives three entries. When the option is absent, all three arguments
        // passed on are null.
        string[] facebook = Option(options, "--facebook")?.Split(',', 3);
        FB.SetDeviceAccount(facebook?[0], facebook?.ElementAtOrDefault(1), facebook?.ElementAtOrDefault(2));
        // The friends list is passed as the raw option text, or null when the option is absent.
        FB.SetDeviceFriends(Option(options, "--facebook-friends"));
        Blaster.BlasterInReach(Option(options, "--blaster"));
        // The Bluetooth radio is switched on at every start, since a "bluetooth off" command in an
        // earlier start of the same process may have left it off.
        AndroidBleBridge.SetRadio(true);
        WebCamTexture.SetDeviceImage(Option(options, "--camera"));
        // "--face" and "--capture" are bare flags. Enumerable.Contains only checks whether they
        // appear anywhere in options, and they take no value.
        NativeCameraPlugin.SetFaceInView(options.Contains("--face"));
        imagePicker.SetGalleryImage(Option(options, "--gallery"));
        PlayGamesPlatform.SetCaptureSupport(options.Contains("--capture"));
        Contacts.SetDeviceContacts(Option(options, "--contacts"));
        // The position goes through the same "location" command the user can type, so it is parsed
        // the same way (invariant-culture "LAT,LON"). It is set before any scene is registered or
        // loaded, so scene 0's scripts already see it.
        if (Option(options, "--location") != null)
            Execute("location " + Option(options, "--location"));
        // Any game name other than "shooter" gets the map scenes. Main only lets "shooter" and
        // "map" through, but Start is public and does not check.
        if (game == "shooter")
            RegisterShooterScenes();
        else
            RegisterMapScenes(Option(options, "--tiles"));
        // No registered scene means there is nothing to load. Start reports false, and Main turns
        // that into exit code 1.
        if (SceneManager.sceneCountInBuildSettings == 0)
        {
            Console.Error.WriteLine(game + ": no scenes are in the build yet");
            return false;
        }
        // Without "--scene", the first registered scene (the first one the Register method adds)
        // is loaded by build index.
        if (Option(options, "--scene") == null)
            Engine.LoadScene(0);
        else
        {
            // The editor's Play of one scene: the app starts in it.
            Engine.RunOnMain(() => SceneManager.LoadScene(Option(options, "--scene")));
            // This frame lets the queued load by name take place. The frame after it is the one in
            // which the loaded scene's scripts start, matching the plain path.
            Engine.Frame();
        }
        // Both paths end here with one more frame, so Start returns only after the first scene's
        // Start methods have run.
        Engine.Frame();
        return true;
    }

    /// <summary>
    /// Snapshot of every writable static field of the scripts' assembly, with its value as seen on
    /// the first call. It stays null until ResetStatics first runs and is never cleared afterward.
    /// </summary>
    static Dictionary<FieldInfo, object> freshStatics;

    /// <summary>
    /// Puts the scripts' static fields back to the values they had before the first start, as a
    /// new process of the app has them (a test starts the app many times in one process).
    /// </summary>
    static void ResetStatics()
    {
        // Types with open generic parameters are skipped because their static fields have no
        // single value to read. Const and readonly fields are left out because their values cannot
        // be written back by SetValue. DeclaredOnly lists each field under the type that declares
        // it, which keeps the dictionary keys unique.
        IEnumerable<FieldInfo> fields = typeof(Global).Assembly.GetTypes()
            .Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
        // The first call only records. Every later call writes the recorded values back, so a
        // second Start in the same process begins with the statics the first one saw.
        if (freshStatics == null)
            freshStatics = fields.ToDictionary(f => f, f => f.GetValue(null));
        else
            foreach (KeyValuePair<FieldInfo, object> field in freshStatics)
                field.Key.SetValue(null, field.Value);
    }

    static string Option(string[] options, string name)
    {
        // Only the first occurrence of the name counts. Its value is the next element, even when
        // that element itself starts with "--". Example: ["map", "--tiles", "t"] gives "t" for
        // "--tiles". A name found as the last element gives null.
        int at = Array.IndexOf(options, name);
        return at >= 0 && at + 1 < options.Length ? options[at + 1] : null;
    }

    /// <summary>Runs one command; false when it is "quit".</summary>
    public static bool Execute(string line)
    {
        // Only the first space separates the command word from the rest, so the arguments keep
        // their own spaces. A blank or all-space line yields no words and is skipped without
        // running a frame.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        // A command given with no arguments sees an empty rest.
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // Seconds are parsed with the invariant culture, so "0.5" means half a second
                // whatever the machine's locale.
                Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "call":
                // "call PATH MEMBER ARG": ARG may itself hold spaces. With no ARG, arg stays null,
                // and Call then looks for a method that needs no argument.
                string[] parts = rest.Split(' ', 3);
                Call(parts[0], parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : null);
                break;
            case "type":
                // "type PATH TEXT": a missing text becomes "", which empties the field.
                string[] typed = rest.Split(' ', 2);
                Type(typed[0], typed.Length > 1 ? typed[1] : "");
                break;
            case "tree":
                Console.Out.Write(Tree());
                break;
            case "scene":
                Console.Out.WriteLine(SceneManager.GetActiveScene().name);
                break;
            case "location":
                // "location LAT,LON": the first number is passed as the latitude and the second as
                // the longitude. Values past the second are ignored. The position is stored
                // without running a frame.
                float[] position = rest.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                Input.location.SetDevicePosition(position[0], position[1]);
                break;
            case "db":
                string[] write = rest.Split(' ', 2);
                // "db PATH JSON": a write with no value writes "null". The write runs on the main
                // thread, and one frame follows so that listeners react before the next command.
                Engine.RunOnMain(() => FirebaseDatabase.ServerWrite(write[0], write.Length > 1 ? write[1] : "null"));
                Engine.Frame();
                break;
            case "publish":
                string[] message = rest.Split(' ', 2);
                // "publish CHANNEL JSON": the message text is parsed as JSON before it is
                // published, and one frame follows.
                Engine.RunOnMain(() => PubNubMessaging.Core.Pubnub.Publish(message[0], Newtonsoft.Json.Linq.JToken.Parse(message[1])));
                Engine.Frame();
                break;
            case "blaster":
                string[] notification = rest.Split(' ', 2);
                // "blaster battery N" only stores the level and runs no frame. Every other
                // "blaster NAME HEX" sends NAME the bytes.
                if (notification[0] == "battery")
                {
                    Blaster.BatteryLevel = int.Parse(notification[1]);
                    break;
                }
                // Spaces are removed before hex decoding, so "0A 1B" and "0A1B" both give the two
                // bytes 0x0A, 0x1B. No hex text gives an empty array.
                byte[] bytes = System.Convert.FromHexString((notification.Length > 1 ? notification[1] : "").Replace(" ", ""));
                Engine.RunOnMain(() => Blaster.Notify(notification[0], bytes));
                Engine.Frame();
                break;
            case "aim":
                // GameObject.Find returns only active objects. The aim is applied only by Wait's
                // frames, and "aim off" clears it.
                aimed = rest == "off" ? null : GameObject.Find(rest);
                if (rest != "off" && aimed == null)
                    Console.Out.WriteLine("aim: no active " + rest);
                break;
            case "swipe":
                string[] swipe = rest.Split(' ', 2);
                // "swipe PATH DX": DX is the horizontal travel in pixels, parsed with the
                // invariant culture.
                Swipe(swipe[0], float.Parse(swipe[1], CultureInfo.InvariantCulture));
                break;
            case "pinch":
                Pinch(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "internet":
                // Only "off" cuts the network. Any other word gives reachability over a local
                // network.
                Application.internetReachability = rest == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "bluetooth":
                // Bluetooth is switched off only by "off", while the face is in view only with
                // "on". Any other word therefore means on for the radio but off for the face.
                AndroidBleBridge.SetRadio(rest != "off");
                break;
            case "face":
                NativeCameraPlugin.SetFaceInView(rest == "on");
                break;
            case "capture":
                // A null platform instance or a missing button gives the message. The frame still
                // runs in both cases.
                if (PlayGamesPlatform.Instance == null || !PlayGamesPlatform.Instance.Video.Tap(rest))
                    Console.Out.WriteLine("capture: the capture overlay has no " + rest + " button now");
                Engine.Frame();
                break;
            case "tap":
                string[] tap = rest.Split(' ', 2);
                // "tap PATH LAT,LON": the coordinates are parsed here, and MapTap does the
                // clicking and runs its frames.
                MapTap(tap[0], tap[1].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray());
                break;
            case "http":
                // An HTTP exchange touches no scene, so it returns at once without the frame that
                // most commands run.
                Http(rest);
                return true;
            case "key":
                // The key name is parsed case-sensitively as a KeyCode member. The key is held for
                // exactly one frame and released before the next command.
                Input.pressedKey = (KeyCode)Enum.Parse(typeof(KeyCode), rest);
                Engine.Frame();
                Input.pressedKey = null;
                return true;
            case "pause":
            case "resume":
                // The command word is read inside the lambda, so one case serves both commands:
                // "pause" passes true and "resume" passes false.
                Engine.RunOnMain(() => Engine.Pause(words[0] == "pause"));
                Engine.Frame();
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
        // The wait is turned into a whole number of frames, rounded to the nearest. If a frame
        // lasts 1/30 s, "wait 0.5" runs 15 frames, and any wait under half a frame runs none.
        int frames = (int)Math.Round(seconds / Engine.FrameTime);
        for (int i = 0; i < frames; i++)
        {
            // The camera is turned before each frame, so the scripts in that frame see the phone
            // already facing the aimed object.
            Aim();
            Engine.Frame();
        }
    }

    /// <summary>
    /// The object named by the last "aim" command, or null after "aim off".
    /// </summary>
    static GameObject aimed;

    /// <summary>The phone turned toward the aimed object: the player's camera looks at it, each
    /// frame, until it is gone.</summary>
    static void Aim()
    {
        // The tagged camera is looked up again each frame because a scene change replaces it. No
        // aimed object, or no camera, means nothing is turned.
        GameObject camera = aimed == null ? null : GameObject.FindWithTag("PlayerCamera");
        if (camera != null)
            camera.transform.LookAt(aimed.transform);
    }

    /// <summary>
    /// What a button wired to Component.Method does: the method runs with the argument, if any,
    /// converted to its parameter's type. A path of members ("Button.onClick.Invoke") reaches a
    /// method of a field. One frame then runs, as a click takes place in a frame.
    /// </summary>
    static void Call(string path, string member, string arg)
    {
        // Only an active object is found. Of its components, the first whose short class name
        // matches the first name is used: components of its children are filtered out, and only
        // the object's own count.
        GameObject go = GameObject.Find(path);
        string[] names = member.Split('.');
        object target = go == null ? null : go.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == go && c.GetType().Name == names[0]);
        // The names between the first and the last are walked as fields or properties. For
        // "Button.onClick.Invoke", the onClick field of the Button component becomes the target. A
        // name that is neither a field nor a property makes the target null, which ends in the
        // "call: no" message.
        for (int i = 1; i < names.Length - 1 && target != null; i++)
        {
            MemberInfo m = target.GetType().GetMember(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault();
            target = m is FieldInfo f ? f.GetValue(target) : (m as PropertyInfo)?.GetValue(target);
        }
        int argCount = arg == null ? 0 : 1;
        // Candidates have the last name, take at least as many parameters as are given, and have
        // every extra parameter either optional or of a non-string class type (those get a
        // do-nothing callback or null). The fewest parameters wins: with no argument, OnClick() is
        // chosen over OnClick(PointerEventData).
        MethodInfo method = target?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.Name == names.Last() && m.GetParameters().Length >= argCount && m.GetParameters().Skip(argCount).All(p => p.IsOptional || p.ParameterType.IsClass && p.ParameterType != typeof(string)))
            .OrderBy(m => m.GetParameters().Length)
            .FirstOrDefault();
        if (method == null)
        {
            Console.Out.WriteLine("call: no " + member + " on an active " + path);
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        // The one given argument goes to the first parameter. Each further parameter gets its
        // declared default, a callback that does nothing, or null.
        object[] values = parameters.Select((p, i) => i < argCount ? Convert(arg, p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : Nothing(p.ParameterType)).ToArray();
        try
        {
            // The invocation is queued on the main thread, as a script's code would run.
            Engine.RunOnMain(() => method.Invoke(target, values));
        }
        catch (TargetInvocationException e)
        {
            // When the reflection wrapper reaches here, the script's own exception is logged. The
            // click's frame still runs after it.
            Engine.LogException(e.InnerException);
        }
        Engine.Frame();
    }

    /// <summary>A callback the caller leaves out: one that does nothing; other data left out: none.</summary>
    static Delegate Nothing(System.Type type)
    {
        // Parameters that are not delegates get null.
        if (!typeof(Delegate).IsAssignableFrom(type))
            return null;
        // A lambda is built with parameters of the delegate's own Invoke signature and an empty
        // body, so it can be called like the real callback and does nothing.
        ParameterExpression[] parameters = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
        return Expression.Lambda(type, Expression.Empty(), parameters).Compile();
    }

    static object Convert(string text, System.Type type)
    {
        // Enums are parsed by member name, as "key" does.
        if (type.IsEnum)
            return Enum.Parse(type, text);
        if (type == typeof(PointerEventData) || type == typeof(Vector3))
        {
            // "X,Y" text becomes a Vector3 at z 0, or a pointer event whose delta is (X, Y). For
            // example, "3,4" gives Vector3(3, 4, 0) or a delta of (3, 4).
            float[] delta = text.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return type == typeof(Vector3) ? (object)new Vector3(delta[0], delta[1], 0) : new PointerEventData { delta = new Vector2(delta[0], delta[1]) };
        }
        // Everything else is converted with the invariant culture: "5" gives an int 5, "true" a
        // bool, "0.5" a float.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>What a finger swiping DX pixels across the object at PATH does: it goes down on
    /// the object, moves over two frames and is lifted.</summary>
    static void Swipe(string path, float dx)
    {
        GameObject go = GameObject.Find(path);
        if (go == null)
        {
            Console.Out.WriteLine("swipe: no active " + path);
            return;
        }
        // The finger goes down at the origin before OnMouseDown. The scripts' first frame
        // therefore sees both the touch and the press.
        Input.SetDeviceTouch(Vector2.zero);
        Message(go, "OnMouseDown");
        Engine.Frame();
        // Only the horizontal coordinate moves: the touch ends DX pixels to the side of where it
        // started.
        Input.SetDeviceTouch(new Vector2(dx, 0));
        Engine.Frame();
        // OnMouseUp is sent before the touch is removed, and the last frame then sees no finger at
        // all. A swipe therefore runs three frames in total.
        Message(go, "OnMouseUp");
        Input.SetDeviceTouch(null);
        Engine.Frame();
    }

    /// <summary>What two fingers pinching the screen do: they go down 300 pixels apart, move DX pixels
    /// further apart (together when DX is negative) over a second and are lifted.</summary>
    static void Pinch(float dx)
    {
        // Thirty-one frames (i from 0 to 30), with each finger half the current spread from the
        // centre. For example, DX -100 starts at ±150 (300 apart) and ends at ±100 (200 apart).
        for (int i = 0; i <= 30; i++)
        {
            float half = (300 + dx * i / 30) / 2;
            Input.SetDeviceTouch(new Vector2(-half, 0), new Vector2(half, 0));
            Engine.Frame();
        }
        // Lifting both fingers takes one more frame, so a pinch runs 32 frames.
        Input.SetDeviceTouch(null);
        Engine.Frame();
    }

    /// <summary>Unity's touch message to the scripts of the object under the finger.</summary>
    static void Message(GameObject go, string name)
    {
        // Only scripts on the object itself get the message, not those on its children. Inactive
        // scripts are included, since GetComponentsInChildren is called with true.
        foreach (MonoBehaviour script in go.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.gameObject == go))
        {
            // Only an overload with no parameters is looked up. A script without that method is
            // passed over.
            MethodInfo method = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            try
            {
                // Each script runs on the main thread in turn. An exception from one is logged,
                // and the others still get the message.
                if (method != null)
                    Engine.RunOnMain(() => method.Invoke(script, null));
            }
            catch (TargetInvocationException e)
            {
                Engine.LogException(e.InnerException);
            }
        }
    }

    /// <summary>What typing into the input field at PATH does.</summary>
    static void Type(string path, string text)
    {
        GameObject go = GameObject.Find(path);
        // Both the uGUI InputField and the NGUI UIInput count as an input field. Only a component
        // on the active object itself is taken.
        Component input = go?.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == go && (c.GetType().Name == "InputField" || c.GetType().Name == "UIInput"));
        // UIInput's text is in its "value" property, while InputField's is in "text". The value is
        // set through the property rather than a field.
        PropertyInfo property = input?.GetType().GetProperty(input.GetType().Name == "UIInput" ? "value" : "text");
        if (property == null)
        {
            Console.Out.WriteLine("type: no input field at " + path);
            return;
        }
        // The text is set on the main thread, and the following frame lets the scripts react to
        // it.
        Engine.RunOnMain(() => property.SetValue(input, text));
        Engine.Frame();
    }

    /// <summary>The active objects, indented by depth, with their components and the texts they show.</summary>
    public static string Tree()
    {
        StringBuilder text = new StringBuilder();
        // A root whose own active flag is off is skipped together with everything under it.
        foreach (GameObject root in Engine.Roots().Where(g => g.activeSelf))
            Describe(root, 0, text);
        return text.ToString();
    }

    static void Describe(GameObject go, int depth, StringBuilder text)
    {
        // Transforms are left out. Text components show their text in quotes, and a partly
        // transparent Graphic shows its alpha to two decimals, such as "Image alpha 0.50". A fully
        // opaque one shows its type name only.
        string[] components = go.GetComponentsInChildren<Component>(true)
            .Where(c => c.gameObject == go && !(c is Transform))
            .Select(c => c is UILabel l ? "UILabel \"" + l.text + "\"" : c is UIInput u ? "UIInput \"" + u.value + "\"" : c is Text t ? "Text \"" + t.text + "\"" : c is InputField f ? "InputField \"" + f.text + "\"" : c is Graphic g && g.color.a < 1 ? c.GetType().Name + " alpha " + g.color.a.ToString("F2", CultureInfo.InvariantCulture) : c.GetType().Name)
            .ToArray();
        // Each level indents by two spaces, so a grandchild line starts with four.
        text.Append(new string(' ', depth * 2)).Append(go.name);
        if (components.Length > 0)
            text.Append(" [").Append(string.Join(", ", components)).Append(']');
        text.AppendLine();
        // After the first entry is dropped, the parent test keeps only direct children whose own
        // active flag is on. The recursion then reaches the deeper levels one step at a time.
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
        // The object is made first and parented, and only then is the component added, so the
        // component's own setup already runs under its parent.
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>Makes the text a page reads the text component of an input field, as typed text shows on screen.</summary>
    static void Typed(params Text[] texts)
    {
        foreach (Text text in texts)
            text.gameObject.AddComponent<InputField>().textComponent = text;
    }

    /// <summary>
    /// Gives each list a script holds of scene objects or assets count blank ones (one a class, a
    /// star, a friend, a digit...), as the scene's lists held.
    /// </summary>
    static void Lists(Component owner, int count)
    {
        // Only public fields are examined. A field qualifies when it is an array or a List<T>
        // whose items derive from UnityEngine.Object, and it is replaced whatever it held before.
        foreach (FieldInfo field in owner.GetType().GetFields())
        {
            bool array = field.FieldType.IsArray;
            System.Type item = array ? field.FieldType.GetElementType() : field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? field.FieldType.GetGenericArguments()[0] : null;
            if (item == null || !typeof(UnityEngine.Object).IsAssignableFrom(item))
                continue;
            Array items = Array.CreateInstance(item, count);
            for (int i = 0; i < count; i++)
            {
                // Component and GameObject items each get their own child of the owner, named
                // after the field and index. For a field "stars" with a count of 3, the children
                // are "stars0", "stars1" and "stars2".
                GameObject holder = typeof(Component).IsAssignableFrom(item) || item == typeof(GameObject) ? Make(field.Name + i, owner.gameObject) : null;
                // Items of other kinds (assets) are created with their parameterless constructor
                // and get no object in the scene. A GameObject item is the holder itself, and a
                // component item is added to the holder.
                UnityEngine.Object value = holder == null ? (UnityEngine.Object)Activator.CreateInstance(item) : item == typeof(GameObject) ? (UnityEngine.Object)holder : holder.AddComponent(item);
                items.SetValue(value, i);
            }
            // An array is stored as it is. A list is built by passing the filled array to the
            // List's constructor.
            field.SetValue(owner, array ? (object)items : Activator.CreateInstance(field.FieldType, items));
        }
    }

    /// <summary>
    /// A page of the older NGUI system, hidden at the start; its play tween shows it (switching it on
    /// first) and switches it off once it has faded out, as the scene set it.
    /// </summary>
    static T OldPage<T>(string name, GameObject root) where T : UIPage
    {
        T page = Make<T>(name, root);
        // The page's control is not shown when the scene starts.
        page.tweenedControl.showOnStart = false;
        page.tweenedControl.playTween.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
        page.tweenedControl.playTween.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterReverse;
        // The alpha tween starts from fully transparent, so playing it forward fades the page in
        // and reversing it fades the page out.
        page.GetComponent<TweenAlpha>().from = 0f;
        return page;
    }

    /// <summary>A popup prefab (from Resources/Popups) with its script.</summary>
    static GameObject Popup<T>(string name) where T : Component
    {
        // The component is added to the loaded prefab asset itself, so every later instance of
        // that prefab carries the script.
        GameObject prefab = Resources.Load<GameObject>("Popups/" + name);
        prefab.AddComponent<T>();
        return prefab;
    }

    /// <summary>Sets a serialized field the scene held that the script keeps private.</summary>
    static void Set(Component owner, string field, object value)
    {
        // The name must be a non-public instance field declared on the owner's own type. Any other
        // name finds no field.
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
    }

    /// <summary>Points a scene field at another object of the scene, in place of its blank one.</summary>
    static void Replace(Component owner, string field, UnityEngine.Object value)
    {
        // Only a public field is looked up. It must currently hold a Component or a GameObject,
        // whose object is destroyed before the field is pointed at the new value.
        FieldInfo info = owner.GetType().GetField(field);
        object blank = info.GetValue(owner);
        // A component's whole host object is destroyed along with it, so no orphaned blank object
        // is left in the scene.
        UnityEngine.Object.DestroyImmediate(blank is Component c ? c.gameObject : (GameObject)blank);
        info.SetValue(owner, value);
    }

    /// <summary>
    /// The weapon prefabs: each with its WeaponManager (the sniper rifle marked as one) and an
    /// animator whose controller starts idle and moves on from the aim intro, shoot, reload, spawn
    /// and switch clips as the weapon's controller asset does.
    /// </summary>
    static void Weapons()
    {
        // Every value of WeaponType gets its prefab loaded by the name EnumsUtility gives it.
        foreach (WeaponType type in Enum.GetValues(typeof(WeaponType)))
        {
            GameObject prefab = Resources.Load<GameObject>("Weapons/" + EnumsUtility.GetWeponName(type));
            prefab.GetComponent<WeaponManager>().isSniperRifle = type == WeaponType.SNIPER;
            RuntimeAnimatorController controller = prefab.GetComponent<Animator>().runtimeAnimatorController;
            controller.defaultState = "Idle";
            // Each pair maps a clip to the state it moves on to when it ends. Shooting and
            // reloading return to aiming or to idle as listed: "Shoot" to "AimLoop", "Reload" to
            // "Idle".
            foreach (string[] exit in new[] { new[] { "AimIntro", "AimLoop" }, new[] { "Shoot", "AimLoop" }, new[] { "NoAmmo", "AimLoop" }, new[] { "Reload", "Idle" }, new[] { "AimOutro", "Idle" }, new[] { "Spawn", "Idle" }, new[] { "Switch", "Idle" }, new[] { "Reset", "Idle" } })
                controller.exits[exit[0]] = exit[1];
            // AimLoop is the one state whose exit depends on a parameter: the entry pairs it with
            // "Shooting" and with "AimOutro" as its exit.
            controller.exitsWhenFalse["AimLoop"] = new[] { "Shooting", "AimOutro" };
            controller.animationClips = new[] { new AnimationClip { name = "AimOutro" } };
        }
    }

    /// <summary>A PopupManager with the HUD's in-match profile menu and its quit popup.</summary>
    static void ProfileMenu(IngameHud hud)
    {
        PopupManager popups = Make<PopupManager>("PopupManager");
        InGameProfileMenu profile = Make<InGameProfileMenu>("ProfileMenu", popups.gameObject);
        // The profile menu's lists get eight blank entries each.
        Lists(profile, 8);
        // The HUD's own blank ProfileMenu object is destroyed and replaced by the one under the
        // PopupManager.
        Replace(hud, "ProfileMenu", profile.gameObject);
        profile.QuitPopup = Make("QuitPopup", popups.gameObject);
        popups.customPopups = new List<GameObject> { profile.gameObject, profile.QuitPopup };
        // Both popups start inactive and appear only when opened.
        popups.customPopups.ForEach(p => p.SetActive(false));
    }

    /// <summary>The HUD's buttons, wired to the HUD's handlers of a press and a release.</summary>
    static void HudControls(IngameHud hud)
    {
        // Each button is wired by method name. The shoot button calls OnShootPressed when pressed
        // and OnShootReleased when released, and likewise for Reload, Ability and Radar.
        foreach (KeyValuePair<HudButton, string> button in new Dictionary<HudButton, string> { { hud.shootButton, "Shoot" }, { hud.reloading, "Reload" }, { hud.ability, "Ability" }, { hud.radarButton, "Radar" } })
        {
            button.Key.isEnable = true;
            button.Key.onClick.Add(new EventDelegate(hud, "On" + button.Value + "Pressed"));
            button.Key.onReleased.Add(new EventDelegate(hud, "On" + button.Value + "Released"));
        }
        // The respawn button is an object the HUD already holds. It is given a HudButton here and
        // only reacts to a click.
        hud.respawnButton.AddComponent<HudButton>().onClick.Add(new EventDelegate(hud, "RespawnButton"));
        hud.weaponAnimator.isEnable = true;
        // The weapon selector is filled with six blank entries before its Animator is added. A
        // weapon change is reported to the HUD when the selector is released.
        Lists(hud.weaponAnimator, 6);
        hud.weaponAnimator.gameObject.AddComponent<Animator>();
        hud.weaponAnimator.onReleased.Add(new EventDelegate(hud, "OnWeaponChanged"));
    }

    /// <summary>A game scene's HUD: its countdown digits, its controls wired and the camera feed under the game camera.</summary>
    static IngameHud Hud(Camera camera)
    {
        IngameHud hud = Make<IngameHud>("IngameHud");
        // Ten blank entries serve as the countdown's digits, one for each of 0 to 9.
        Lists(hud.countdownHud, 10);
        HudControls(hud);
        // The HUD's blank camera preview is replaced by the feed made for this scene's game
        // camera.
        Replace(hud, "cameraPreview", CameraFeed(camera));
        return hud;
    }

    /// <summary>The HUD's headshot marker (shown in debug mode): its Awake turns the camera's face detection on.</summary>
    static void HeadshotMarker(IngameHud hud)
    {
        // The marker's object gets an Image first, and the marker script is then added beside it
        // on the same object.
        HeadShotMarker marker = Make<Image>("HeadShotMarker", hud.gameObject).gameObject.AddComponent<HeadShotMarker>();
        // Green shows a detected face and red shows none.
        marker.FaceDetected = Color.green;
        marker.Undetected = Color.red;
    }

    /// <summary>The tagged UI root a scene's pages go under.</summary>
    static GameObject UIRoot()
    {
        GameObject root = Make("UIRoot");
        // The tag is how the scene's pages find the root they belong under.
        root.tag = Global.uiRootTag;
        return root;
    }

    /// <summary>
    /// NativeCameraHandler with the camera feed: the preview plane (CameraPreview with its
    /// renderer) under the background camera that copies the game camera's view.
    /// </summary>
    static CameraPreview CameraFeed(Camera gameCamera)
    {
        NativeCameraHandler handler = Make<NativeCameraHandler>("NativeCameraHandler");
        handler.levelOfZoom = 1.5f; // the sniper scope's zoom, as the HUD's SniperZoomLevel
        CameraPreview preview = handler.cameraPreview;
        // The preview plane is moved under the background camera while keeping its local pose.
        preview.transform.SetParent(Make<Camera>("CameraBackground", handler.gameObject).transform, false);
        preview.gameObject.AddComponent<MeshRenderer>();
        // The preview's blank game camera is replaced by the scene's real one, which the
        // background camera copies.
        Replace(preview, "gameCamera", gameCamera);
        return preview;
    }

    /// <summary>
    /// Name of the recycling-list scene, registered last in the shooter's build. Nothing loads it
    /// except "--scene".
    /// </summary>
    public const string RecyclingListScene = "RecyclingListExample";

    /// <summary>The shooter's scenes, in build order.</summary>
    static void RegisterShooterScenes()
    {
        // The splash scene is registered first, so it is scene 0 and the scene Start loads when no
        // "--scene" is given.
        Engine.RegisterScene(Global.splashSceneName, () =>
        {
            Make<loadmain>("loadmain");
            GameObject canvas = Make("Canvas");
            Make<Text>("Version", canvas).gameObject.AddComponent<getVersion>();
            // A negative rotation speed turns the spinner in the opposite direction to a positive
            // one.
            Make<Image>("Spinner", canvas).gameObject.AddComponent<spinnerBehaviourScript>().rotspeed = -180;
        });
        Engine.RegisterScene(Global.FPSMainSceneName, () =>
        {
            GameObject root = Make("UIRoot");
            root.tag = Global.uiRootTag;
            root.AddComponent<ClickSoundManager>();
            // Only the landing page is shown when the main menu scene starts. The other pages wait
            // to be opened.
            Make<UILandingPage>("LandingPage", root).showOnStart = true;
            Make<TacticalNoteUI>("TacticalUserWarning", root);
            UISignUpPage signUp = Make<UISignUpPage>("SignUpPage", root);
            // The toggle's new value is ignored: any change makes the sign-up page check its value
            // again.
            signUp.GetComponentInChildren<Toggle>(true).onValueChanged.AddListener(on => signUp.CheckValuePressed());
            Make<UILoginSelectionPage>("LoginSelectionPage", root);
            Make<UILoginPage>("LoginPage", root);
            Make<UIUsernameRegistrationPage>("UsernamePage", root);
            Typed(Make<UIResetPasswordProcedure>("ResetPasswordRequestPage", root).email);
            UIResetPassword reset = Make<UIResetPassword>("ResetPasswordPage", root);
            // Both password texts become input fields, so "type" can fill them by path.
            Typed(reset.newPassword, reset.newPasswordConfirmation);
            GameObject menu = Make<Page>("MainMenu", root).gameObject;
            Make<ProfileBar>("ProfileBar", menu);
            TabManager tabs = menu.AddComponent<TabManager>();
            // The highlight of the tab bar gets a child Text, which a tab's name can be shown in.
            Make<Text>("Text", tabs.highlight.gameObject);
            UIFightPage fight = Make<UIFightPage>("FightTab", menu);
            fight.isFirstSelected = true;
            UILeaderboard leaderboard = Make<UILeaderboard>("LeaderboardTab", menu);
            UINearbyUsers nearby = Make<UINearbyUsers>("NearbyTab", menu);
            // A row shows the default picture until its own is loaded.
            leaderboard.UserRecapPrefab.GetComponent<UsersRecap>().UserImage.sprite = leaderboard.defaultImage;
            nearby.UserRecapPrefab.GetComponent<UsersRecap>().UserImage.sprite = nearby.defaultImage;
            // The order of this array sets each tab's index: fight 0, leaderboard 1, nearby 2.
            Tab[] menuTabs = { fight, leaderboard, nearby };
            for (int i = 0; i < menuTabs.Length; i++)
            {
                // The tab's shown name comes from its object name. "FightTab" becomes "FIGHT" and
                // "LeaderboardTab" becomes "LEADERBOARD".
                menuTabs[i].tabName = menuTabs[i].name.Replace("Tab", "").ToUpperInvariant();
                Button button = Make<Button>(menuTabs[i].name + "Button", menu);
                TabButton tabButton = button.gameObject.AddComponent<TabButton>();
                tabButton.index = i;
                NavigationButton navigation = button.gameObject.AddComponent<NavigationButton>();
                // Each tab button's navigation leads back to the main menu page itself.
                Replace(navigation, "LinkedPage", menu.GetComponent<Page>());
                button.gameObject.AddComponent<Animator>();
                // The listeners run in the order they are added: the tab switch first, then the
                // page navigation.
                button.onClick.AddListener(tabButton.OnPressed);
                button.onClick.AddListener(navigation.ActivateMe);
                // The tab's own blank button is destroyed and replaced by the button just wired.
                Replace(menuTabs[i], "button", button);
            }
            fight.buyNowBanner.AddComponent<BuyNowLinker>();
            // Five battery cells, Cell1 to Cell5, go under the fight tab's cell container.
            for (int i = 1; i <= 5; i++)
                Make<Image>("Cell" + i, fight.batteryManager.cellContainer);
            UIQuickMatchPage quickMatch = Make<UIQuickMatchPage>("QuickMatchPage", root);
            toggleOnMatchReserved reserved = Make<toggleOnMatchReserved>("ReservedBy", quickMatch.gameObject);
            // Exactly one object is visible for each state: the notice when the match is reserved,
            // the create button when it is not.
            reserved.visibleIfReserved = new[] { Make("ReservedNotice", reserved.gameObject) };
            reserved.visibleIfNotReserved = new[] { Make("CreateMatchButton", reserved.gameObject) };
            Make<UIInceptorSettingsPage>("InceptorSettingsPage", root);
            Make<UISinglePlayer>("SinglePlayerPage", root);
            UIScanQRCodePage scan = Make<UIScanQRCodePage>("ScanQRCodePage", root);
            // The QR decoder's outcome events go to the scan page's handlers.
            scan.decoder.onScanSuccess.AddListener(scan.OnScanSuccess);
            scan.decoder.onScanFailure.AddListener(scan.OnScanFailure);
            Make<UIScanQRCodeFailurePage>("ScanQRCodeFailurePage", root);
            Make<UIPairingInProgressPage>("PairingInProgressPage", root);
            Make<UIPairingSuccessPage>("PairingSuccessPage", root);
            Make<UIShareQRCodePage>("ShareQRCode", root);
            Make<UISellQRCodePage>("SellQRCode", root);
            UIOptionsPage options = Make<UIOptionsPage>("OptionPage", root);
            // Both volume sliders are given a maximum of 100.
            options.soundVolume.maxValue = 100;
            options.musicVolume.maxValue = 100;
            // The two swipe scripts are different types, so their fields are set by name through
            // reflection. Both are wired to the same battery-saver handlers and enabled.
            foreach (MonoBehaviour swipe in new MonoBehaviour[] { Make<SoundSwipe>("BatterySaverSwipe", options.gameObject), Make<GraphicSettingsSwipe>("GraphicSettingsSwipe", options.gameObject) })
            {
                swipe.GetType().GetField("onTurningOn").SetValue(swipe, new List<EventDelegate> { new EventDelegate(options, "OnBatterySaverOn") });
                swipe.GetType().GetField("onTurningOff").SetValue(swipe, new List<EventDelegate> { new EventDelegate(options, "OnBatterySaverOff") });
                swipe.GetType().GetField("isEnable").SetValue(swipe, true);
            }
            Make<FollowLinker>("FollowLinker", options.gameObject);
            Make<UrlLinkOpener>("ForumButton", options.gameObject).URL = "https://forum.game.example/";
            Make<UrlLinkOpener>("DiscordButton", options.gameObject).URL = "https://discord.gg/example";
            Make<UrlLinkOpener>("TermsButton", options.gameObject).URL = "https://www.game.example/termsofuse.html";
            Make<Page>("CreditsPage", root).gameObject.AddComponent<CreditsManager>();
            Make<RecordButton>("RecordButton", menu);
            // The invite button goes under the nearby tab, the third in menuTabs.
            Make<InvitesManager>("InviteButton", menuTabs[2].gameObject);
            OldPage<UIScanQRCodeSuccessPage>("ScanQRCodeSuccessPage", root);
            OldPage<UIOutdoorInfoPage>("OutdoorInfoPage", root);
            UIChangeMail changeMail = Make<UIChangeMail>("ChangeMailPage", root);
            Typed(changeMail.newPassword, changeMail.newPasswordConfirmation);
            Make<UIProfilePage>("ProfilePage", root);
            // The settings page and its update manager sit on the same object.
            ProfileUpdateManager profileUpdate = Make<Page>("ProfileSettingsPage", root).gameObject.AddComponent<ProfileUpdateManager>();
            // The listeners ignore the changed text and only tell the manager which field changed.
            profileUpdate.nicknameInput.onValueChanged.AddListener(text => profileUpdate.OnNickChanged());
            profileUpdate.emailInput.onValueChanged.AddListener(text => profileUpdate.OnEmailChanged());
            profileUpdate.passwordInput.onValueChanged.AddListener(text => profileUpdate.OnPasswordChanged());
            Make<UIAddInceptorPage>("AddInceptorPage", root);
            Make<UIPairingFailurePage>("PairingFailurePage", root);
            Make<UITakePicturePage>("TakePicturePage", root);
            UICropImagePage crop = Make<UICropImagePage>("CropImagePage", root);
            // The crop handler writes into the same result image that the submit page is given
            // below.
            crop.cropimageHandler.resultImage = crop.resultImage;
            // The picture selection page's blank crop handler is replaced by the crop page's, so
            // both pages share one handler.
            Replace(Make<UIProfilePictureSelectionPage>("ProfilePictureSelectionPage", root), "cropImageHandler", crop.cropimageHandler);
            Replace(Make<UISubmitImagePage>("SubmitImagePage", root), "resultImage", crop.resultImage);
            UIVXNotificationHandler bar = Make<UIVXNotificationHandler>("NotificationBar", root);
            // Hiding the notification bar moves it 200 units up from its parent.
            bar.HidePosition.localPosition = new Vector3(0, 200, 0);
            Make<PageManager>("PageManager");
            Make<GameUIManager>("GameUIManager");
            Make<RecorderHandler>("RecorderHandler");
            // The match back end's connection, kept across scenes like the managers made on demand,
            // with its invitation popup asset.
            QuickMatchDataConnection matches = Make<QuickMatchDataConnection>("QuickMatchDataConnection");
            // The invitation popup has JOIN and REFUSE buttons with no callbacks of their own.
            matches.invitationPopUp = new PopupComposer("INVITATION", "", false, new List<PopUpButton> { new PopUpButton("JOIN", null), new PopUpButton("REFUSE", null) });
            // Because this connection is kept when the scene changes, it outlives the main menu.
            UnityEngine.Object.DontDestroyOnLoad(matches.gameObject);
            PopupManager popups = Make<PopupManager>("PopupManager");
            // The two disclaimer popups are made under the PopupManager and start inactive.
            popups.customPopups = new[] { "DisclaimerLocation", "DisclaimerReckless" }.Select(n => Make(n, popups.gameObject)).ToList();
            popups.customPopups.ForEach(p => p.SetActive(false));
            Make<SoundManager>("SoundManager");
            // The older popup systems: both open their popups in the tagged popup panel.
            GameObject popupPanel = Make<UIPanel>("PopupPanel", root).gameObject;
            popupPanel.tag = Global.uiPopupPanelTag;
            // The two NGUI popup prefabs get their scripts added on the assets themselves.
            GameObject[] nguiPopups = { Popup<UITextPopup>("TextPopup"), Popup<UITextAndButtonsPopup>("TextAndButtonsPopup") };
            UIPopupHandler nguiHandler = Make<UIPopupHandler>("UIPopupHandler");
            // The same prefabs serve both the vertical and the horizontal layout.
            Set(nguiHandler, "m_VerticalPopupPrefabs", nguiPopups);
            Set(nguiHandler, "m_HorizontalPopupPrefabs", nguiPopups);
            popupBehaviour message = Popup<popupBehaviour>("MessagePopup").GetComponent<popupBehaviour>();
            // Each of the message popup's two buttons gets a child Text for its caption.
            Make<Text>("Text", message.Button1.gameObject);
            Make<Text>("Text", message.Button2.gameObject);
            VXPopupHandler vxHandler = Make<VXPopupHandler>("VXPopupHandler");
            Set(vxHandler, "m_VerticalPopupPrefabs", new[] { message.gameObject });
            Set(vxHandler, "m_HorizontalPopupPrefabs", new[] { message.gameObject });
            // These loops run after every page has been made, so they find the stats panels in the
            // whole UI tree, inactive ones included. Classes get four entries each.
            foreach (ClassStatsPanelManager classStats in root.GetComponentsInChildren<ClassStatsPanelManager>(true))
                Lists(classStats, 4);
            foreach (PlayerStatsPanelManager playerStats in root.GetComponentsInChildren<PlayerStatsPanelManager>(true))
            {
                // Player stats get five entries each, whose friend pictures start hidden.
                Lists(playerStats, 5);
                // A friend's picture shows once it has loaded.
                Array.ForEach(playerStats.friendsMiniImages, friend => friend.gameObject.SetActive(false));
            }
        });
        Engine.RegisterScene(Global.FPSMatchConfigurationSceneName, () =>
        {
            GameObject root = Make("UIRoot");
            root.tag = Global.uiRootTag;
            RadarManagerMapBox radar = Make<RadarManagerMapBox>("RadarManagerMapBox");
            // In the match setup scene, the radar is in host configuration mode, and the respawn
            // point can be moved on it.
            radar.mapMode = RadarManagerMapBox.MapMode.BigMapHostConfig;
            radar.respawnPointMovable = true;
            // The map and the location provider start inactive, and the selection page is given
            // both.
            radar.map.gameObject.SetActive(false);
            DeviceLocationProvider provider = Make<DeviceLocationProvider>("LocationProvider");
            provider.gameObject.SetActive(false);
            UIIndoorOutdoorSelectionPage place = Make<UIIndoorOutdoorSelectionPage>("IndoorOutdoorSelectionPage", root);
            Replace(place, "map", radar.map.gameObject);
            Replace(place, "MapBoxLocationProvider", provider.gameObject);
            UIIndoorMatchSelectionPage indoor = Make<UIIndoorMatchSelectionPage>("IndoorMatchSelectionPage", root);
            // Each match selection slider reports its release to its page's switch between respawn
            // and elimination, and is enabled.
            indoor.slider.onReleased.Add(new EventDelegate(indoor, "OnSwitchRespawnEliminationPressed"));
            indoor.slider.isEnable = true;
            UIOutdoorMatchSelectionPage outdoor = Make<UIOutdoorMatchSelectionPage>("OutdoorMatchSelectionPage", root);
            Replace(outdoor, "radarManager", radar.gameObject);
            outdoor.slider.onReleased.Add(new EventDelegate(outdoor, "OnSwitchRespawnEliminationPressed"));
            outdoor.slider.isEnable = true;
            Make<Page>("OutdoorInfoPage", root);
            // The team selection page's blank radar manager is replaced by the scene's radar
            // component.
            Replace(Make<UITeamSelectionPage>("TeamSelectionPage", root), "radarManager", radar);
            UIRespawnPointSelectionPage respawn = Make<UIRespawnPointSelectionPage>("RespawnPointSelectionPage", root);
            Replace(respawn, "map", radar.map.gameObject);
            // The respawn point popup has YES and NO buttons with no callbacks of their own.
            respawn.respawnPointPopup = new PopupComposer("RESPAWN POINT", "", false, new List<PopUpButton> { new PopUpButton("YES", null), new PopUpButton("NO", null) });
            Make<PopupManager>("PopupManager");
        });
        Engine.RegisterScene(Global.DroneTutorial, () =>
        {
            GameObject root = Make("UIRoot");
            root.tag = Global.uiRootTag;
            Make<UIDroneTutorialPage>("DroneTutorial", root);
        });
        Engine.RegisterScene(Global.DroneScene, () =>
        {
            Camera camera = Make<Camera>("GameCamera");
            // The tag is what Aim looks the camera up by.
            camera.tag = "PlayerCamera";
            Make("Player").tag = "Player";
            // The camera feed's background camera and the frame-rate watchdog that switches it off in low power.
            Make<Camera>("CameraBackground");
            perfTest perf = Make<perfTest>("perfTest");
            perf.renderers = new List<SkinnedMeshRenderer>();
            perf.toHide = new GameObject[0];
            perf.campionaturaValue = 1;
            perf.graceTime = 3;
            DroneGameManager drones = Make<DroneGameManager>("DroneGameManager");
            // Five drone prefabs, Drone0 to Drone4, are loaded from Resources.
            drones.dronesPrefabs = Enumerable.Range(0, 5).Select(i => Resources.Load<GameObject>("Drones/Drone" + i)).ToArray();
            // ~0 has every bit set, so collisions are checked against all layers.
            drones.collisionMask = ~0;
            // The wave result gets six blank entries, and each drone's AI below gets three.
            Lists(drones.waveResult, 6);
            foreach (GameObject prefab in drones.dronesPrefabs)
            {
                DroneAIManager ai = prefab.AddComponent<DroneAIManager>();
                Lists(ai, 3);
                ai.drone.gameObject.AddComponent<SkinnedMeshRenderer>();
                ai.drone.gameObject.AddComponent<SphereCollider>();
                Replace(ai.drone.gameObject.AddComponent<DroneEventCaster>(), "droneAiManager", ai);
                // The drone's animator: a state for each DroneState, the scan's end on the way to
                // idle, and the clips' events to its DroneEventCaster.
                RuntimeAnimatorController controller = ai.drone.gameObject.AddComponent<Animator>().runtimeAnimatorController;
                // The DroneState parameter lists the state names in the enum's declared order.
                controller.integerStates["DroneState"] = Enum.GetNames(typeof(DroneState));
                // Going from Scan to Idle passes through ScanEnd, which then leads on to Idle.
                controller.passes["Scan>Idle"] = "ScanEnd";
                controller.exits["ScanEnd"] = "Idle";
                // Entering each listed clip raises the paired event on the drone's event caster:
                // Scan raises StartScan, and Attack raises Shoot.
                foreach (string[] clip in new[] { new[] { "Scan", "StartScan" }, new[] { "ScanEnd", "EndScan" }, new[] { "Charge", "StartCharge" }, new[] { "Attack", "Shoot" } })
                    controller.enterEvents[clip[0]] = clip[1];
                controller.endEvents["Hit"] = "Hit";
                // The death clip plays on the dead drone the kill switches on; its event gives the rewards.
                ai.deadDrone.gameObject.SetActive(false);
                Replace(ai.deadDrone.gameObject.AddComponent<DroneEventCaster>(), "droneAiManager", ai);
                // The dead drone's animator starts in Death. Its end event is what gives the
                // rewards, once the kill has switched the dead drone on.
                RuntimeAnimatorController death = ai.deadDrone.gameObject.AddComponent<Animator>().runtimeAnimatorController;
                death.defaultState = "Death";
                death.endEvents["Death"] = "Death";
            }
            Weapons();
            IngameHud hud = Hud(camera);
            // The elimination message (which would ask for a match's GameManager) stays hidden, as in HeadshotGameScene.
            hud.eliminatedHUD.gameObject.SetActive(false);
            ProfileMenu(hud);
            // The wave HUD gets ten blank entries.
            Lists(Make<WaveHud>("WaveHud", hud.gameObject), 10);
        });
        Engine.RegisterScene(Global.DroneResult, () =>
        {
            GameObject root = Make("UIRoot");
            root.tag = Global.uiRootTag;
            UIDroneResultPage result = Make<UIDroneResultPage>("DroneResultPage", root);
            result.showOnStart = true;
            // The result page is shown on start, but its scores button is hidden until the scores
            // are in.
            result.scoresButton.SetActive(false); // shown once the scores are reported
            Make<UIDroneTutorialPage>("DroneTutorialPage", root);
        });
        // Of the headshot tutorial scene, only its page under a tagged root is built.
        Engine.RegisterScene(Global.HeadshotTutorial, () => Make<UIHeadshotTutorialPage>("HeadshotTutorialPage", UIRoot()));
        Engine.RegisterScene(Global.HeadshotGameScene, () =>
        {
            Camera camera = Make<Camera>("GameCamera");
            camera.tag = "PlayerCamera";
            Make("Player").tag = "Player";
            Make<HeadshotGameManager>("HeadshotGameManager");
            Weapons();
            IngameHud hud = Hud(camera);
            // No one is eliminated in this mode: the elimination message (which would ask for a
            // match's GameManager when it starts) stays hidden.
            hud.eliminatedHUD.gameObject.SetActive(false);
            // The score and multiplier trackers each sit on their own Text under the HUD.
            Make<Text>("ScoreTracker", hud.gameObject).gameObject.AddComponent<ScoreTracker>();
            Make<Text>("MultiplierTracker", hud.gameObject).gameObject.AddComponent<MultiplierTracker>();
            HeadshotMarker(hud);
        });
        Engine.RegisterScene(Global.HeadshotResults, () =>
        {
            // Its continue shows the tutorial page again, whose begin starts another game.
            GameObject root = UIRoot();
            Make<UIHeadshotResultPage>("HeadshotResultPage", root).showOnStart = true;
            Make<UIHeadshotTutorialPage>("HeadshotTutorialPage", root);
        });
        Engine.RegisterScene(Global.FPSLobbyConfigurationSceneName, () =>
        {
            GameObject root = Make("UIRoot");
            root.tag = Global.uiRootTag;
            // In the lobby, each class button is named after its class. The button's name picks
            // its handler: "Assault" calls OnAssaultSelected.
            ClassSelectionManager lobby = Make<ClassSelectionManager>("ClassSelection", root);
            UiBtn[] classes = new[] { "Assault", "Sniper", "Medic", "Engineer" }.Select(name => Make<UiBtn>(name, lobby.gameObject)).ToArray();
            foreach (UiBtn button in classes)
            {
                button.isEnable = true;
                button.onClick.Add(new EventDelegate(lobby, "On" + button.name + "Selected"));
            }
            // The team switch is added on the lobby's own switch-team object.
            TeamSwipe teams = lobby.switchteamButton.AddComponent<TeamSwipe>();
            teams.isEnable = true;
            // A release first switches the team and then calls AskChange on the first class
            // button, Assault, in that order.
            teams.onReleased.Add(new EventDelegate(lobby, "SwitchTeam"));
            teams.onReleased.Add(new EventDelegate(classes[0], "AskChange"));
            // The lobby's blank team selector is replaced by this swipe.
            Replace(lobby, "teamSelector", teams);
            foreach (TeamManager roster in new[] { lobby.humanListManager, lobby.evolvedListManager })
            {
                // Each roster's user row gets five blank entries.
                Lists(roster.userPrefab.GetComponent<LobbyUser>(), 5);
                // The row's animator: AskDestruction set plays its clip, whose event ends in DestroyMe.
                RuntimeAnimatorController row = roster.userPrefab.GetComponent<Animator>().runtimeAnimatorController;
                // The AskDestruction parameter has two states, Idle first and AskDestruction
                // second.
                row.integerStates["AskDestruction"] = new[] { "Idle", "AskDestruction" };
                row.endEvents["AskDestruction"] = "DestroyMe";
            }
            // The older NGUI lobby pages, which an invitation opens through GameUIManager.
            foreach (UIPage page in new UIPage[] { OldPage<UIClassSelectionDeathMatchPage>("ClassSelectionDeathMatchPage", root), OldPage<UIClassSelectionTeamDeathMatchPage>("ClassSelectionTeamDeathMatchPage", root) })
            {
                Lists(page, 4);
                // The overlays are read after Lists has filled the page's lists, so each of its
                // four blank overlays gets a sprite and an alpha tween.
                foreach (GameObject overlay in (GameObject[])page.GetType().GetField("selectedOverlays").GetValue(page))
                {
                    overlay.AddComponent<UISprite>();
                    overlay.AddComponent<TweenAlpha>();
                }
            }
        });
        Engine.RegisterScene(Global.FPSQuickMatchSceneName, () =>
        {
            GameObject root = Make("UIRoot");
            root.tag = Global.uiRootTag;
            // The two leaderboard pages are hidden until their tweens show them.
            OldPage<UIDeathMatchLeaderBoardPage>("DeathMatchLeaderBoardPage", root);
            OldPage<UITeamDeathMatchLeaderBoardPage>("TeamDeathMatchLeaderBoardPage", root);
            Camera camera = Make<Camera>("GameCamera");
            camera.tag = "PlayerCamera";
            Make("Player").tag = "Player";
            Weapons();
            foreach (AbilityType type in Enum.GetValues(typeof(AbilityType)))
                Resources.Load<GameObject>("Abilities/" + EnumsUtility.GetAbilityPrefabName(type)).GetComponent<AbilityManager>();
            RadarManagerMapBox radar = Make<RadarManagerMapBox>("RadarManagerMapBox");
            radar.mapMode = RadarManagerMapBox.MapMode.BigMapInGame;
            // The radar's two colours are opaque blue and opaque red.
            radar.colors = new[] { new Color(0, 0, 1, 1), new Color(1, 0, 0, 1) };
            // Each other player on the radar gets a SpriteRenderer on the prefab.
            radar.RADAROtherPlayersPrefab.AddComponent<SpriteRenderer>();
            Make<DeviceLocationProvider>("LocationProvider");
            IngameHud hud = Hud(camera);
            Make<BonusScoreNotificationController>("BonusScoreNotification");
            HeadshotMarker(hud);
            ProfileMenu(hud);
        });
        Engine.RegisterScene(Global.leaderboardsSceneName, () =>
        {
            FFAMatchResultManager results = Make<FFAMatchResultManager>("FFAMatchResultManager");
            Lists(results, 5);
            // Each person row on the leaderboard gets two blank entries. In the team scene, both
            // the human row and the evolved row get them.
            Lists(results.PersonPrefab.GetComponent<LeaderboardUser>(), 2);
        });
        Engine.RegisterScene(Global.teamLeaderboardsSceneName, () =>
        {
            TDMatchResultManager results = Make<TDMatchResultManager>("TDMatchResultManager");
            Lists(results, 5);
            Lists(results.HumanPrefabs.GetComponent<LeaderboardUser>(), 2);
            Lists(results.EvolvedPrefab.GetComponent<LeaderboardUser>(), 2);
        });
        Engine.RegisterScene(Global.FPSResetScene, () =>
        {
        });
        Engine.RegisterScene(Global.InceptorConfigurationSceneName, () =>
        {
            InceptorTestManager bench = Make<InceptorTestManager>("InceptorTestManager");
            // The bench gets six filter dropdowns, Filter0 to Filter5.
            bench.filters = Enumerable.Range(0, 6).Select(i => Make<Dropdown>("Filter" + i, bench.gameObject)).ToArray();
            for (int i = 0; i < 16; i++)
                Make<Text>("Text", Make<Button>("Key" + i, bench.keys.gameObject).gameObject);
            bench.bytesToWrite = Enumerable.Range(0, 8).Select(i => Make<Text>("Byte" + i, bench.gameObject)).ToArray();
            bench.hitNotified.gameObject.AddComponent<RawImage>();
            bench.sghNotified.gameObject.AddComponent<RawImage>();
            // The colour dropdown's options are the keys of BleCharacteristics' colour list.
            bench.colorSelecter.AddOptions(BleCharacteristics.ColorList.Keys.ToList());
            foreach (composeString.configType type in new[] { composeString.configType.CONFIG, composeString.configType.SHOOT })
            {
                // The composer object is named after its config type plus "Composer", which gives
                // "CONFIGComposer" and "SHOOTComposer".
                composeString compose = Make<composeString>(type + "Composer");
                compose.configuration = type;
                // The composer's blank inceptor object is destroyed and replaced by the bench.
                UnityEngine.Object.DestroyImmediate(compose.inceptor.gameObject);
                compose.inceptor = bench;
                compose.bytes = new byte[5];
                // Each composer has five bytes, edited through its five input fields.
                compose.inputs = Enumerable.Range(0, 5).Select(i => Make<InputField>("Input" + i, compose.gameObject)).ToArray();
            }
            presetsSetup presets = Make<presetsSetup>("Presets");
            // The presets edit the same input fields as the CONFIG composer. GameObject.Find needs
            // that composer's object to exist and be active at this point.
            presets.inputs = GameObject.Find("CONFIGComposer").GetComponent<composeString>().inputs;
            presets.preset = new[] { new presetsSetup.setup { pid = 1, gid = 1, tid = 0 }, new presetsSetup.setup { pid = 2, gid = 1, tid = 1 } };
            Make<Slider>("LogSwitch").gameObject.AddComponent<toggleMessagesLog>();
            Make<Button>("ShootButton").gameObject.AddComponent<buttonVisibility>().enableIfConnected = true;
            Make<InceptorStats>("Stats");
        });
        // The Gamelogic folder's example of the recycling list: no code loads it: `--scene` starts in it.
        Engine.RegisterScene(RecyclingListScene, () =>
        {
            GameObject scrollView = Make<UIScrollView>("ScrollView").gameObject;
            // The scroll view scrolls vertically.
            scrollView.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
            // Its clip region shows the five slots the grid shows at once.
            scrollView.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, -400, 100, 900);
            Gamelogic.UIGridExtension grid = Make<Gamelogic.UIGridExtension>("Grid", scrollView);
            grid.arrangement = UIGrid.Arrangement.Vertical;
            Gamelogic.UIGridController controller = grid.GetComponent<Gamelogic.UIGridController>();
            // The grid shows five items at a time.
            controller.gridItems = 5;
            // The grid controller's blank prefab item is replaced by the TestItem prefab, which
            // gets its script on the asset.
            Replace(controller, "prefabItem", Resources.Load<GameObject>("TestItem").AddComponent<Gamelogic.TestItem>());
            Replace(controller, "fatherPanel", scrollView);
            Gamelogic.TestManager manager = Make<Gamelogic.TestManager>("TestManager");
            Replace(manager, "uiGridExtension", grid);
            // The test manager is given 20 as its testItem value.
            manager.testItem = 20;
        });
    }

    /// <summary>
    /// The map game's scenes, in build order: Menu (the menu video, the options, the sign-in
    /// panel, the message box) and Main (the UI under GUIManager, then the Managers hub with the
    /// game's managers and the map's navigation). Its REST server answers at its host.
    /// </summary>
    static void RegisterMapScenes(string tiles)
    {
        // The servers and the tile source are registered before any scene, so the scenes' first
        // requests already have something to answer them.
        MapGameServer.Register();
        PubNubMessaging.Core.Pubnub.Register();
        VectorTileServer.Register(tiles);
        Engine.RegisterScene(DrasaNia.GameManager.MenuSceneFile, () =>
        {
            DrasaNia.MainMenuManager menu = Make<DrasaNia.MainMenuManager>("MainMenu", Make("UIRoot"));
            menu.video.gameObject.AddComponent<StopMenuVideo>();
            // The login options are moved under the menu options while keeping their local pose.
            menu.loginMenuOptions.transform.SetParent(menu.menuOptions.transform, false);
            // The loading window, the message box and the email prompt start hidden.
            foreach (GameObject hidden in new[] { menu.loadingWindow, menu.messageBox.gameObject, menu.emailPrompt.gameObject })
                hidden.SetActive(false);
            DrasaNia.MainMenuManagers managers = Make<DrasaNia.MainMenuManagers>("MainMenuManagers");
            // The menu managers' blank references are replaced by the scene's menu and a new
            // WWWManager.
            Replace(managers, "mainMenuManager", menu);
            Replace(managers, "wwwManager", Make<DrasaNia.WWWManager>("WWWManager"));
        });
        Engine.RegisterScene(DrasaNia.GameManager.MainSceneFile, () =>
        {
            DrasaNia.GUIManager gui = Make<DrasaNia.GUIManager>("GUI", Make("UIRoot"));
            // Every popup, panel and box of the GUI starts inactive until the game shows it.
            foreach (Component panel in new Component[] { gui.messageBox, gui.signIn, gui.signup, gui.nicknamePanel, gui.joinTeamPanel, gui.createTeamPanel, gui.inviteFriendsPanel, gui.chatPanel, gui.poiSelectionPanel, gui.popupMenu, gui.gameInfoPopupBoxes, gui.upgradePopupBoxes, gui.gameInfoSmallPopupBoxes })
                panel.gameObject.SetActive(false);
            foreach (GameObject panel in new[] { gui.factionSelection, gui.hud, gui.debugPanel, gui.loadingScreen })
                panel.SetActive(false);
            // Each of the three videos gets a StopVideo script and starts inactive.
            foreach (MediaPlayerCtrl video in new[] { gui.videoManager.introVideo, gui.videoManager.tutorialVideo, gui.videoManager.backgroundVideo })
            {
                video.gameObject.AddComponent<StopVideo>();
                video.gameObject.SetActive(false);
            }
            DrasaNia.Managers managers = Make<DrasaNia.Managers>("Managers");
            Replace(managers, "guiManager", gui);
            DrasaNia.MeshBuildingGenerator meshes = Make<DrasaNia.MeshBuildingGenerator>("MeshBuildingGenerator");
            // A chained assignment switches on all four layers: buildings, roads, water and land
            // use.
            meshes.buildingsLayer = meshes.roadsLayer = meshes.waterLayer = meshes.landuseLayer = true;
            meshes.batchCount = 20;
            meshes.heightScale = 5;
            // Each layer is given an empty list of kind groups. Land use, water and road get
            // rising offsets, and roads also get a width.
            meshes.building = new DrasaNia.LayerProperties { kindGroups = new DrasaNia.KindPropertiesList() };
            meshes.landuse = new DrasaNia.LayerProperties { kindGroups = new DrasaNia.KindPropertiesList(), offset = 0.01f };
            meshes.water = new DrasaNia.LayerProperties { kindGroups = new DrasaNia.KindPropertiesList(), offset = 0.02f };
            meshes.road = new DrasaNia.LayerProperties { kindGroups = new DrasaNia.KindPropertiesList(), offset = 0.03f, width = 0.01f };
            managers.gameManager.debugSettings = new DrasaNia.GameManager.DebugSettings { pretendToBeInAnyArea = false };
            Make<DrasaNia.CameraZoomControls>("zoomControls", gui.hud);
            // The bars, the invite button and the camera controls are moved under the HUD, so they
            // are shown and hidden with it.
            foreach (Component part in new Component[] { gui.coinsBar, gui.energyBar, gui.experienceBar, gui.powerBar, gui.inviteFriendsButton, gui.cameraControls })
                part.transform.SetParent(gui.hud.transform, false);
            gui.inviteFriendsButton.onClick.Add(new EventDelegate(gui, "ShowInviteFriendsPanel"));
            // Structure sets whether all the listed needs are required or any one of them. The
            // miner needs the solar panel. The vault needs both the panel and the miner. The
            // warehouse needs either the vault or the panel.
            gui.userPOICategoryDatas = new List<DrasaNia.StructureCategoryData>
            {
                Structure("Solar Panel", DrasaNia.StructureCategory.SolarPanel, false),
                Structure("Crypto Miner", DrasaNia.StructureCategory.CryptoMiner, true, DrasaNia.StructureCategory.SolarPanel),
                Structure("Vault", DrasaNia.StructureCategory.Vault, true, DrasaNia.StructureCategory.SolarPanel, DrasaNia.StructureCategory.CryptoMiner),
                Structure("Warehouse", DrasaNia.StructureCategory.Warehouse, false, DrasaNia.StructureCategory.Vault, DrasaNia.StructureCategory.SolarPanel)
            };
            Lists(gui.poiSelectionPanel, 4);
            // The panel's items are the four blank ones Lists has just made, and each item's
            // button gets a label.
            foreach (DrasaNia.POIGridItem item in gui.poiSelectionPanel.children)
                Make<UILabel>("label", item.button.gameObject);
            gui.messageNotification.gameObject.AddComponent<UILabel>();
            gui.messageNotification.gameObject.AddComponent<BoxCollider2D>();
            gui.messageNotification.gameObject.AddComponent<TweenAlpha>();
            DrasaNia.RaidBar raidBar = gui.raidBarGameObject.AddComponent<DrasaNia.RaidBar>();
            raidBar.minBarWidth = 10;
            raidBar.maxBarWidth = 300;
            gui.raidBarGameObject.SetActive(false);
            gui.upgradePopupBoxes.coinsSlider.onChange.Add(new EventDelegate(gui.upgradePopupBoxes, "setCryptocoinsValue"));
            gui.upgradePopupBoxes.energySlider.onChange.Add(new EventDelegate(gui.upgradePopupBoxes, "setEnergyValue"));
            managers.game.settings = new DrasaNia.GameSettings();
            managers.gameManager.mapNav.gameObject.AddComponent<GeoToUnityMap>();
            // The map camera stands 8 units above the origin, and its view centre 8 units below
            // it, at ground level. This matches the default map distance of 8, within the 2 to 20
            // range set below.
            Camera mapCamera = managers.gameManager.mapNav.cam.gameObject.AddComponent<Camera>();
            mapCamera.transform.position = new Vector3(0, 8, 0);
            Make("viewCentre", mapCamera.gameObject).transform.localPosition = new Vector3(0, -8, 0);
            Replace(gui, "mapCamera", mapCamera);
            mapCamera.gameObject.AddComponent<DrasaNia.PinchZoom>();
            gui.defaultMapDistance = 8;
            gui.minMapDistance = 2;
            gui.maxMapDistance = 20;
            gui.zoomRate = 6;
            foreach (SetVertexColors colors in UnityEngine.Object.FindObjectsOfType<SetVertexColors>())
                colors.gameObject.AddComponent<MeshFilter>();
            managers.game.gridOverlay.gameObject.AddComponent<MeshFilter>();
            managers.game.gridOverlay.gameObject.AddComponent<DrasaNia.CameraDragControl>();
            // The icon prefabs sit under an inactive parent, so none of them shows on the map
            // itself.
            GameObject icons = Make("mapIconPrefabs", managers.game.gameObject);
            icons.SetActive(false);
            // MapIcons is a lazy iterator, so its icons are made only when ToList enumerates it.
            // Points of interest come first, one per subcategory, followed by one structure per
            // category.
            managers.game.pointOfInterestPrefabs = MapIcons<DrasaNia.PointOfInterest, DrasaNia.PointOfInterestSubCategory>(icons, (icon, kind) => icon.subcategory = kind)
                .Concat(MapIcons<DrasaNia.Structure, DrasaNia.StructureCategory>(icons, (icon, kind) => icon.category = kind)).ToList();
            // The animated icons animate their own colour swapper.
            foreach (DrasaNia.Building animated in new DrasaNia.Building[] { managers.game.animatedPointsOfInterestPrefab, managers.game.animatedStructurePrefab })
                animated.gameObject.AddComponent<MapIconAnimator>().objectsToAnimate = new List<SetVertexColors> { animated.colorSwapper };
            foreach (Component box in new Component[] { gui.gameInfoSmallPopupBoxes.poiBox, gui.gameInfoSmallPopupBoxes.bankBox, gui.gameInfoSmallPopupBoxes.areaBox, gui.gameInfoSmallPopupBoxes.yourAreaBox, gui.gameInfoPopupBoxes.playerBox, gui.gameInfoPopupBoxes.buildingBox })
                box.gameObject.SetActive(false);
            DrasaNia.InfoBuildingBox info = gui.gameInfoPopupBoxes.buildingBox;
            // One info panel is made for every point-of-interest subcategory, then one for every
            // structure category. Bank info is shown only for Bank and Excange.
            info.infoPanelConstructors = Enum.GetValues<DrasaNia.PointOfInterestSubCategory>().Select(kind => InfoPanel(info, DrasaNia.PointOfInterestCategoryExtensions.getPointOfInterestSubCategoryName(kind), panel => { panel.poiSubCategory = kind; panel.hasBankInfo = kind == DrasaNia.PointOfInterestSubCategory.Bank || kind == DrasaNia.PointOfInterestSubCategory.Excange; }))
                .Concat(Enum.GetValues<DrasaNia.StructureCategory>().Select(kind => InfoPanel(info, DrasaNia.StructureCategoryExtensions.getStructureCategoryName(kind), panel => { panel.isStructure = true; panel.structureCategory = kind; }))).ToArray();
            // The container of the templates is hidden.
            info.InfoPanelConstructorContainer.SetActive(false);
            Replace(info, "originalPanelConstructor", Make<DrasaNia.InfoPanelConstructor>("originalPanelConstructor", info.gameObject));
            // Each sprite's name is set to the key it was loaded by, so the icons can be looked up
            // by those names.
            gui.popupIcons = new[] { "info", "harvest", "add_poi", "harvest_drone", "deposit", "deposit_drone", "raid", "stop_raid", "claim", "conquer", "build", "upgrade" }
                .Select(name => { Sprite icon = Resources.Load<Sprite>("PopupIcons/" + name); icon.name = name; return icon; }).ToList();
            // The area selector animates one quad, which gets its own mesh filter.
            gui.areaSelector.objectsToAnimate = new List<SetVertexColors> { Make<SetVertexColors>("quad", gui.areaSelector.gameObject) };
            gui.areaSelector.objectsToAnimate[0].gameObject.AddComponent<MeshFilter>();
            // The live panels and the tutorial are set up last, once the GUI and the managers hold
            // their objects.
            MapLivePanels(gui);
            MapTutorial(gui, managers.tutorialManager);
        });
    }

    /// <summary>
    /// The Main scene's team, invite and chat panels as the scene holds them: the panels with their
    /// faction look, the team and contact rows with their sprite and label, the team avatars (none),
    /// the national chat shown, PubNub's keys.
    /// </summary>
    static void MapLivePanels(DrasaNia.GUIManager gui)
    {
        // The sign-up, team and invite panels all take on the faction look.
        foreach (Component panel in new Component[] { gui.signup, gui.joinTeamPanel, gui.createTeamPanel, gui.inviteFriendsPanel })
            panel.gameObject.AddComponent<DrasaNia.FactionLookSetter>();
        DrasaNia.TeamScrollList teams = gui.joinTeamPanel.teamScrollList;
        // The team list's blank row prefab is replaced by a TeamItem under the list, which gets a
        // 2D sprite.
        Replace(teams, "teamListItemPrefab", Make<DrasaNia.TeamItem>("teamListItemPrefab", teams.gameObject));
        teams.teamListItemPrefab.gameObject.AddComponent<UI2DSprite>();
        // The list of team avatars is empty.
        gui.teamAvatars = new List<Sprite>();
        gui.inviteFriendsPanel.contactListPanel.contactItemPrefab.gameObject.AddComponent<UILabel>();
        // The chat starts on the national channel.
        gui.chatPanel.chatAreaController.ShowNational();
        // This finds the PubnubManager already in the scene. It must exist by this point for its
        // keys to be set.
        DrasaNia.PubnubManager pubnub = UnityEngine.Object.FindObjectOfType<DrasaNia.PubnubManager>();
        pubnub.pubnubPublishKey = "pub-key";
        pubnub.pubnubSubscribeKey = "sub-key";
    }

    /// <summary>
    /// The tutorial's objects as the Main scene holds them: the title, text and Next button
    /// (TutorialButton) inside its panel, the player's marker (playerRoot, a PlayerGameIcon), the
    /// panel, arrow and enemy raider hidden until a step shows them; the popup buttons' icons with
    /// the colour tween that marks the step's button.
    /// </summary>
    static void MapTutorial(DrasaNia.GUIManager gui, DrasaNia.TutorialManager tutorial)
    {
        foreach (DrasaNia.PopupButton button in new[] { gui.popupMenu.popupButtonsPrefabLeft, gui.popupMenu.popupButtonsPrefabRight })
            button.icon.gameObject.AddComponent<TweenColor>();
        foreach (Component part in new Component[] { tutorial.titleLabel, tutorial.bodyLabel, tutorial.buttonNext })
            part.transform.SetParent(tutorial.tutorialPanel.transform, false);
        tutorial.buttonNext.gameObject.AddComponent<TutorialButton>();
        // The tutorial's blank playerRoot object is replaced by a new PlayerGameIcon object under
        // the tutorial.
        Replace(tutorial, "playerRoot", Make<DrasaNia.PlayerGameIcon>("playerRoot", tutorial.gameObject).gameObject);
        foreach (GameObject hidden in new[] { tutorial.tutorialPanel, tutorial.arrow.gameObject, tutorial.enemyRaider.gameObject })
            hidden.SetActive(false);
    }

    /// <summary>
    /// A finger's tap on the map game's map at LAT,LON: NGUI's camera records where it hit the
    /// world and the grid overlay at PATH is clicked.
    /// </summary>
    static void MapTap(string path, float[] latLon)
    {
        // The map is indexed with the second value (LON) passed first and the first (LAT) second.
        // The world point it gives is stored as NGUI's last hit position, before the click reads
        // it.
        UICamera.lastWorldPosition = DrasaNia.Managers.Game.Map[new GeoLocation(latLon[1], latLon[0])];
        // With a null argument, Call picks the grid overlay's OnClick that takes no parameters,
        // and runs one frame itself.
        Call(path, "MeshGridOverlay.OnClick", null);
        // A second frame follows the click's own, so what the tap started can go on before the
        // next command.
        Engine.Frame();
    }

    /// <summary>A template of the building info box's panel, one a kind of building, as the scene
    /// held it: its description and the stock it shows (coins and energy; a bank's: the deposit).</summary>
    static DrasaNia.InfoPanelConstructor InfoPanel(DrasaNia.InfoBuildingBox box, string description, Action<DrasaNia.InfoPanelConstructor> setKind)
    {
        // The panel's object is named after its description and goes under the box's template
        // container.
        DrasaNia.InfoPanelConstructor panel = Make<DrasaNia.InfoPanelConstructor>(description, box.InfoPanelConstructorContainer);
        panel.description = description;
        // Every panel shows coins and energy. setKind then marks its kind, and for a bank or
        // exchange also the deposit.
        panel.hasCryptocoinsInfo = panel.hasEnergyInfo = true;
        setKind(panel);
        return panel;
    }

    /// <summary>An entry of the build panel's list of structures, as the scene held it, at the price the server stand-in charges.</summary>
    static DrasaNia.StructureCategoryData Structure(string name, DrasaNia.StructureCategory category, bool all, params DrasaNia.StructureCategory[] needs)
    {
        // The price is looked up by the category's data string, with the coin cost first and the
        // energy cost second. The category must have an entry in StructurePrices.
        int[] price = MapGameServer.StructurePrices[DrasaNia.StructureCategoryExtensions.ToDataString(category)];
        return new DrasaNia.StructureCategoryData { name = name, structureCategory = category, coinValue = price[0], energyValue = price[1], prerequisitesAnd = all, prerequisitesStructures = needs.ToList(), description = name };
    }

    /// <summary>The map's icon prefabs, one for each kind of building, held by the scene under PARENT.</summary>
    static IEnumerable<DrasaNia.Building> MapIcons<T, TKind>(GameObject parent, Action<T, TKind> setKind) where T : DrasaNia.Building where TKind : struct, Enum
    {
        foreach (TKind kind in Enum.GetValues<TKind>())
        {
            // Each icon is named after its type and kind, such as "Structure" plus the category
            // name.
            T icon = Make<T>(typeof(T).Name + kind, parent);
            setKind(icon, kind);
            // Each icon's colour swapper needs a MeshFilter to draw with.
            icon.colorSwapper.gameObject.AddComponent<MeshFilter>();
            yield return icon;
        }
    }

    /// <summary>
    /// Another client's request to a stand-in server (a second player signing up): "METHOD URL
    /// [name=value&amp;...]"; the answer is printed.
    /// </summary>
    static void Http(string text)
    {
        // The text is split into at most three parts: method, URL, then the fields.
        string[] parts = text.Split(' ', 3);
        WebRequest request = new WebRequest { Method = parts[0], Uri = new Uri(parts[1]) };
        // Each name and value in "name=value&..." is percent-decoded, so "a%20b" becomes "a b". A
        // later duplicate name overwrites an earlier one.
        foreach (string pair in parts.Length > 2 ? parts[2].Split('&') : new string[0])
            request.Fields[Uri.UnescapeDataString(pair.Split('=', 2)[0])] = Uri.UnescapeDataString(pair.Split('=', 2)[1]);
        try
        {
            // The status code and body are printed on one line beginning "http: ".
            WebResponse response = WebHosts.Send(request, true);
            Console.Out.WriteLine("http: " + response.StatusCode + " " + response.Body);
        }
        catch (System.Net.WebException e)
        {
            // A failed request prints only its message, and the command loop goes on.
            Console.Out.WriteLine("http: " + e.Message);
        }
    }
}
