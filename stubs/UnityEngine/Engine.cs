// The stand-in's player loop (Unity's own part, not rebuilt): it keeps the live objects, sends
// the MonoBehaviour messages, runs frames in a fixed time step, loads the host's scenes at the end
// of a frame and fills a built object's empty serialized fields with blank placeholders (and its
// UnityEvents with empty ones).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of stand-in time a frame takes.</summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>How many levels of blank objects fill a built object's empty fields.</summary>
        const int PlaceholderDepth = 3;

        internal struct PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeatRate;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static bool building;
        static int? pendingScene;
        static Scene activeScene;

        /// <summary>
        /// The player loop's thread: a task continuation made there, and a back end's callback,
        /// runs at the start of a later frame, as Unity code sees them when it hands them back to
        /// the main thread.
        /// </summary>
        public static readonly TaskScheduler MainThread = new MainThreadScheduler();

        /// <summary>Queues an action for the start of the next frame.</summary>
        public static void Post(Action action)
        {
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, MainThread);
        }

        /// <summary>Runs a step of the player loop (a frame, a scene load, the host's input) on the main thread.</summary>
        public static void RunOnMain(Action action)
        {
            Task step = new Task(action);
            step.RunSynchronously(MainThread);
            if (step.IsFaulted)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(step.Exception.InnerException).Throw();
        }

        /// <summary>How many times the world was cleared; the back-end stand-ins start afresh after one.</summary>
        internal static int Resets { get; private set; }

        /// <summary>Where PlayerPrefs keep their file.</summary>
        public static string DataPath { get; private set; }

        internal static Scene ActiveScene
        {
            get { return activeScene; }
        }

        internal static int SceneCount
        {
            get { return scenes.Count; }
        }

        /// <summary>
        /// Clears the world and points the stand-in at a data folder; the host then registers its
        /// scenes and loads scene 0.
        /// </summary>
        public static void Reset(string dataPath)
        {
            foreach (GameObject go in objects.ToList())
                go.destroyed = true;
            foreach (Component c in objects.SelectMany(g => g.components))
                c.destroyed = true;
            objects.Clear();
            toDestroy.Clear();
            timedDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            resources.Clear();
            scenes.Clear();
            ((MainThreadScheduler)MainThread).Clear();
            pendingScene = null;
            activeScene = default(Scene);
            SceneManager.ClearEvents();
            Time.Reset();
            Input.Reset();
            Android.Permission.Reset();
            NativeCameraPlugin.Reset();
            Resets++;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.quitRequested = false;
            Input.pressedKey = null;
            DataPath = dataPath;
            PlayerPrefs.Load();
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static int SceneIndex(string name)
        {
            return scenes.FindIndex(s => s.Key == name);
        }

        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = index;
        }

        /// <summary>Loads a scene at once (the host's start); otherwise loads wait for the frame's end.</summary>
        public static void LoadScene(int index)
        {
            RequestScene(index);
            RunOnMain(LoadPendingScene);
        }

        static void LoadPendingScene()
        {
            if (pendingScene == null)
                return;
            int index = pendingScene.Value;
            pendingScene = null;
            foreach (GameObject root in Roots().Where(g => !g.dontDestroyOnLoad).ToList())
                DestroyNow(root);
            if (activeScene.name != null)
                SceneManager.RaiseSceneUnloaded(activeScene);
            Scene previous = activeScene;
            activeScene = new Scene(scenes[index].Key, index);
            Time.LevelLoaded();
            building = true;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.Where(g => g.sceneOf.Equals(activeScene) && !g.transform.root.gameObject.asset).ToList())
            {
                foreach (Component c in go.components.ToList())
                    Awaken(c);
            }
            SceneManager.RaiseActiveSceneChanged(previous, activeScene);
            SceneManager.RaiseSceneLoaded(activeScene);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        /// <summary>The scene's root objects and those kept across loads, in the order they were made.</summary>
        public static List<GameObject> Roots()
        {
            return objects.Where(g => !g.destroyed && !g.asset && g.transform.parent == null).ToList();
        }

        /// <summary>The object and all below it, depth first.</summary>
        public static List<GameObject> Tree(GameObject go)
        {
            List<GameObject> list = new List<GameObject> { go };
            foreach (Transform child in go.transform.children.ToList())
                list.AddRange(Tree(child.gameObject));
            return list;
        }

        internal static IEnumerable<Object> FindObjectsOfType(Type type)
        {
            IEnumerable<GameObject> live = Roots().SelectMany(Tree).Where(g => g.activeInHierarchy);
            if (type == typeof(GameObject))
                return live.Cast<Object>();
            return live.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>();
        }

        internal static Component AddComponent(GameObject go, Type type, bool asked, int depth = 0)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.transform))
                    return go.transform;
                Transform replacement = (Transform)Activator.CreateInstance(type);
                replacement.CopyFrom(go.transform);
                go.components.Remove(go.transform);
                go.transform = replacement;
                go.Attach(replacement);
                return replacement;
            }
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { required.m_Type0, required.m_Type1 })
                {
                    if (needed != null && !needed.IsAbstract && !go.components.Any(c => !c.destroyed && needed.IsInstanceOfType(c)))
                        AddComponent(go, needed, asked, depth);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            go.Attach(component);
            if (building || asked)
                FillPlaceholders(component, depth);
            if (!building && !go.asset)
                Awaken(component);
            return component;
        }

        /// <summary>
        /// Gives each empty serialized field of a built component a blank object named after the
        /// field: a child holding the component for a component field, a placeholder prefab for a
        /// GameObject field, a blank asset otherwise.
        /// </summary>
        static void FillPlaceholders(Component component, int depth)
        {
            if (depth >= PlaceholderDepth)
                return;
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                Type type = field.FieldType;
                if (IsUnityEvent(type) && field.GetValue(component) == null)
                    field.SetValue(component, Activator.CreateInstance(type));
                if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || field.GetValue(component) as Object != null)
                    continue;
                Object value;
                // Unity leaves an unassigned object field null, so code that checks a field for
                // null sees a blank object here and takes the other branch.
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    GameObject child = new GameObject(field.Name);
                    child.transform.SetParent(component.transform, false);
                    child.placeholder = type == typeof(GameObject);
                    if (type == typeof(GameObject))
                        value = child;
                    else
                        value = AddComponent(child, type, false, depth + 1);
                }
                else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = (Object)Activator.CreateInstance(type, true);
                    value.name = field.Name;
                }
                else
                    continue;
                field.SetValue(component, value);
            }
        }

        /// <summary>An event the inspector wires (UnityEvent or a subclass): Unity's serializer never leaves one null.</summary>
        static bool IsUnityEvent(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events" && t.Name.StartsWith("UnityEvent"))
                    return true;
            }
            return false;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                        yield return f;
                }
            }
        }

        static void Awaken(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            if (behaviour == null || behaviour.awoken || behaviour.destroyed || !component.gameObject.activeInHierarchy)
                return;
            behaviour.awoken = true;
            Send(behaviour, "Awake");
            if (!behaviour.destroyed && behaviour.enabled && component.gameObject.activeInHierarchy)
                Enable(behaviour);
        }

        internal static void Enable(Behaviour b)
        {
            b.onEnabled = true;
            Send(b, "OnEnable");
        }

        /// <summary>OnDisable, only for a script whose OnEnable ran, as in Unity.</summary>
        internal static void Disable(Behaviour b)
        {
            if (!b.onEnabled)
                return;
            b.onEnabled = false;
            Send(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (nowActive)
                {
                    if (!b.awoken)
                        Awaken(b);
                    else if (b.enabled)
                        Enable(b);
                }
                else if (b.awoken && b.enabled)
                {
                    Disable(b);
                    coroutines.RemoveAll(c => c.owner == b);
                }
            }
        }

        /// <summary>Calls a message method by name, as Unity does, logging what it throws.</summary>
        internal static object Send(Object target, string message, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), message, args.Length);
            if (method == null)
                return null;
            try
            {
                object result = method.Invoke(target, args);
                if (message == "Start" && result is IEnumerator routine && target is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
                if (m != null)
                    return m;
            }
            return null;
        }

        public static void LogException(Exception e)
        {
            string where = (e.StackTrace ?? "").Split('\n').FirstOrDefault(l => l.Trim().Length > 0)?.Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + where);
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj))
                toDestroy.Add(obj);
        }

        /// <summary>Destroy(obj, t): at the end of the frame t seconds from now.</summary>
        internal static void DestroyLater(Object obj, float delay)
        {
            if (obj != null)
                timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (GameObject g in Tree(go))
                {
                    foreach (Component c in g.components.ToList())
                        DestroyComponent(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parent?.children.Remove(go.transform);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.awoken)
            {
                Disable(b);
                Send(b, "OnDestroy");
            }
            coroutines.RemoveAll(x => x.owner == c);
            c.destroyed = true;
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Value is Component c && !(c is Transform))
                    CopyFields(pair.Key, c, map);
            }
            foreach (GameObject go in Tree(copy))
            {
                foreach (Component c in go.components.ToList())
                    Awaken(c);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.placeholder = source.placeholder;
            map[source] = copy;
            if (!source.activeSelf)
                copy.SetActive(false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            copy.layer = source.layer;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(Object from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb)
                ((Behaviour)to).enabled = fb.enabled;
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                // Only UnityEngine.Object references, and lists that hold them, are remapped or
                // copied. Arrays, other lists and serializable class values end up shared between
                // the original and the clone, whereas Unity gives the clone its own copies of
                // them.
                object value = f.GetValue(from);
                if (value is Object o && map.TryGetValue(o, out Object mapped))
                    value = mapped;
                else if (value is IList list && !(value is Array) && list.Cast<object>().Any(x => x is Object))
                {
                    IList copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        copy.Add(item is Object io && map.TryGetValue(io, out Object m) ? m : item);
                    value = copy;
                }
                f.SetValue(to, value);
            }
        }

        internal static T LoadResource<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (!resources.TryGetValue(key, out Object found))
            {
                string name = path.Split('/').Last();
                if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    // Any path yields an object here, created on first use and cached per type and
                    // path, whereas Resources.Load returns null when no asset exists at the path.
                    GameObject prefab = new GameObject(name) { placeholder = true, asset = true };
                    found = typeof(T) == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(typeof(T));
                }
                else
                {
                    found = (Object)Activator.CreateInstance(typeof(T), true);
                    found.name = name;
                }
                resources[key] = found;
            }
            return (T)found;
        }

        /// <summary>
        /// One frame: Start for new scripts, Update, due Invokes and coroutines, LateUpdate, then
        /// the frame's Destroy calls and a requested scene load.
        /// </summary>
        public static void Frame()
        {
            RunOnMain(FrameSteps);
        }

        static void FrameSteps()
        {
            Time.Advance(FrameTime);
            ((MainThreadScheduler)MainThread).RunQueued();
            List<Behaviour> live = Roots().SelectMany(Tree).SelectMany(g => g.components).OfType<Behaviour>().ToList();
            foreach (Behaviour b in live.Where(x => !x.started && x.awoken).ToList())
            {
                if (!b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, just before Update. Unity runs it once
            // per fixed time step instead, so a frame can run it none, one or several times.
            SendToLive(live, "FixedUpdate");
            SendToLive(live, "Update");
            foreach (PendingInvoke due in invokes.Where(i => i.time <= Time.time + 0.0001f).ToList())
            {
                invokes.Remove(due);
                if (due.target == null)
                    continue;
                Send(due.target, due.method);
                if (due.repeatRate > 0)
                    invokes.Add(new PendingInvoke { target = due.target, method = due.method, time = due.time + due.repeatRate, repeatRate = due.repeatRate });
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && c.Ready && c.owner != null)
                {
                    try
                    {
                        c.Step();
                    }
                    catch (Exception e)
                    {
                        c.done = true;
                        LogException(e);
                    }
                }
            }
            coroutines.RemoveAll(c => c.done);
            SendToLive(live, "LateUpdate");
            foreach (KeyValuePair<Object, float> due in timedDestroy.Where(d => d.Value <= Time.time + 0.0001f).ToList())
            {
                timedDestroy.Remove(due);
                Destroy(due.Key);
            }
            foreach (Object o in toDestroy.ToList())
                DestroyNow(o);
            toDestroy.Clear();
            LoadPendingScene();
        }

        static void SendToLive(List<Behaviour> live, string message)
        {
            foreach (Behaviour b in live)
            {
                if (!b.destroyed && b.started && b.isActiveAndEnabled)
                    Send(b, message);
            }
        }

        /// <summary>What the player does when the app closes: OnApplicationQuit on every script.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in Roots().SelectMany(Tree).SelectMany(g => g.components).OfType<Behaviour>().ToList())
                Send(b, "OnApplicationQuit");
        }

        /// <summary>The app goes to the background (true) or comes back: OnApplicationPause on every active script.</summary>
        public static void Pause(bool paused)
        {
            foreach (Behaviour b in Roots().SelectMany(Tree).SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList())
                Send(b, "OnApplicationPause", paused);
        }
    }

    sealed class MainThreadScheduler : TaskScheduler
    {
        readonly Queue<Task> queued = new Queue<Task>();
        Thread main;

        protected override void QueueTask(Task task)
        {
            lock (queued)
                queued.Enqueue(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            main = main ?? Thread.CurrentThread;
            return Thread.CurrentThread == main && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (queued)
                return queued.ToArray();
        }

        internal void Clear()
        {
            lock (queued)
                queued.Clear();
        }

        /// <summary>Runs what was queued before this frame; what those queue waits for the next.</summary>
        internal void RunQueued()
        {
            Task[] due;
            lock (queued)
            {
                due = queued.ToArray();
                queued.Clear();
            }
            foreach (Task task in due)
            {
                TryExecuteTask(task);
                if (task.IsFaulted)
                    Engine.LogException(task.Exception.InnerException);
            }
        }
    }
}
