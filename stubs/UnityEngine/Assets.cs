// Stand-ins for Unity's asset and inspector types the scripts name: ScriptableObject, Material,
// Shader, AnimationCurve, Animator (keeps its parameters; plays no animation: a state it is told to
// play becomes its current state, and moves on when its clip's time is up as the controller says;
// the controller's states for a parameter's values and its animation events as the host gives them;
// nothing while its object is inactive),
// its controller and clips, LayerMask and the attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public bool enableInstancing { get; set; }

        public Shader shader { get; set; }

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Texture mainTexture { get; set; }

        public Vector2 mainTextureOffset { get; set; }

        /// <summary>The "_Color" property: white until set.</summary>
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public void SetColor(int nameID, Color value)
        {
            SetColor(Shader.NameOf(nameID), value);
        }

        public Color GetColor(int nameID)
        {
            return GetColor(Shader.NameOf(nameID));
        }

        public void SetFloat(string name, float value)
        {
            properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            properties[name] = value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            properties[name + "_ST.offset"] = value;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            properties[name + "_ST.scale"] = value;
        }

        /// <summary>A colour property; white when it was never set.</summary>
        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : Color.white;
        }
    }

    public class Shader : Object
    {
        /// <summary>No shaders are compiled here: a named one is a blank shader of that name.</summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        static readonly List<string> propertyNames = new List<string>();
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();

        /// <summary>A number for a property name, the same each time it is asked for.</summary>
        public static int PropertyToID(string name)
        {
            if (!propertyNames.Contains(name))
                propertyNames.Add(name);
            return propertyNames.IndexOf(name);
        }

        internal static string NameOf(int id)
        {
            return propertyNames[id];
        }

        public static void SetGlobalFloat(string name, float value)
        {
            globalFloats[name] = value;
        }
    }

    [Serializable]
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>A curve through its keys, straight between them and flat past the ends.</summary>
    public class AnimationCurve
    {
        public WrapMode postWrapMode { get; set; }

        public Keyframe[] keys { get; set; } = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class Animator : Behaviour
    {
        internal readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, float> numbers = new Dictionary<string, float>();
        int currentState;
        float enteredAt;
        bool started;

        [SerializeField]
        RuntimeAnimatorController m_Controller = new RuntimeAnimatorController();

        /// <summary>No controller asset is here: a blank one with no clips, unless the host's scene
        /// gives it states.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        /// <summary>Unity's hash of a state or parameter name (CRC-32 of its text).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public bool GetBool(string name)
        {
            return triggers.Contains(name);
        }

        /// <summary>Where the controller plays a state for each value of the parameter, a new
        /// value plays its state (through the state the controller puts between the two, if any).</summary>
        public void SetInteger(string name, int value)
        {
            float old;
            bool changed = !numbers.TryGetValue(name, out old) || old != value;
            numbers[name] = value;
            string[] states;
            if (!changed || !runtimeAnimatorController.integerStates.TryGetValue(name, out states) || value < 0 || value >= states.Length)
                return;
            string between;
            string from = runtimeAnimatorController.NameOf(CurrentState());
            Play(StringToHash(runtimeAnimatorController.passes.TryGetValue(from + ">" + states[value], out between) ? between : states[value]));
        }

        public void SetFloat(string name, float value)
        {
            numbers[name] = value;
        }

        /// <summary>The state becomes the current one at once and its clip's events at time 0 are
        /// called; when its clip ends it moves on to the state the controller names (no clip is
        /// drawn).</summary>
        public void Play(int stateNameHash)
        {
            if (!gameObject.activeInHierarchy)
                return;
            currentState = stateNameHash;
            enteredAt = Time.time;
            started = true;
            clipEnded = false;
            Event(runtimeAnimatorController.enterEvents);
            string state = runtimeAnimatorController.NameOf(currentState);
            foreach (AnimationClip clip in runtimeAnimatorController.animationClips.Where(c => c.name == state))
                clip.FunctionsAtStart().ForEach(Call);
        }

        bool clipEnded;

        /// <summary>An animation event of the current state that the controller names.</summary>
        void Event(Dictionary<string, string> events)
        {
            string method;
            if (events.TryGetValue(runtimeAnimatorController.NameOf(currentState) ?? "", out method))
                Call(method);
        }

        /// <summary>An animation event: the method of the scripts on this object.</summary>
        void Call(string method)
        {
            foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
            {
                try
                {
                    script.GetType().GetMethod(method, System.Type.EmptyTypes)?.Invoke(script, null);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        void Update()
        {
            CurrentState();
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration)
        {
            Play(stateHashName);
        }

        int CurrentState()
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (!gameObject.activeInHierarchy)
                return currentState;
            if (!started && controller.defaultState != null)
                Play(StringToHash(controller.defaultState));
            if (!clipEnded && Time.time - enteredAt >= controller.clipLength)
            {
                clipEnded = true;
                Event(controller.endEvents);
                string next;
                if (controller.exits.TryGetValue(controller.NameOf(currentState) ?? "", out next))
                {
                    float clipEnd = enteredAt + controller.clipLength;
                    Play(StringToHash(next));
                    enteredAt = clipEnd;
                    return CurrentState();
                }
            }
            string[] whenFalse;
            if (clipEnded && controller.exitsWhenFalse.TryGetValue(controller.NameOf(currentState) ?? "", out whenFalse) && !triggers.Contains(whenFalse[0]))
            {
                Play(StringToHash(whenFalse[1]));
                return CurrentState();
            }
            return currentState;
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            if (value)
                triggers.Add(name);
            else
                triggers.Remove(name);
            if (runtimeAnimatorController.integerStates.ContainsKey(name))
                SetInteger(name, value ? 1 : 0);
        }

        /// <summary>The state last played or moved on to; before any, the controller's default
        /// state or a state with no name (hash 0).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(CurrentState());
        }
    }

    public struct AnimatorStateInfo
    {
        readonly int hash;

        internal AnimatorStateInfo(int hash)
        {
            this.hash = hash;
        }

        public int shortNameHash
        {
            get { return hash; }
        }

        public bool IsName(string name)
        {
            return hash == 0 ? name == "" : Animator.StringToHash(name) == hash;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>The clips, each named after the state it plays in.</summary>
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        /// <summary>The state an animator starts in (none: a state with no name).</summary>
        public string defaultState { get; set; }

        /// <summary>States whose clip moves on to another state when it ends, by name.</summary>
        public Dictionary<string, string> exits { get; } = new Dictionary<string, string>();

        /// <summary>How long each clip plays, in seconds.</summary>
        public float clipLength { get; set; } = 0.3f;

        /// <summary>Parameters whose value picks the state to play, by value (a bool's: false, true).</summary>
        public Dictionary<string, string[]> integerStates { get; } = new Dictionary<string, string[]>();

        /// <summary>States left, once their clip has played, while a bool parameter is false:
        /// state -> { parameter, next state }.</summary>
        public Dictionary<string, string[]> exitsWhenFalse { get; } = new Dictionary<string, string[]>();

        /// <summary>The state played on the way between two ("From>To"); its exit leads on.</summary>
        public Dictionary<string, string> passes { get; } = new Dictionary<string, string>();

        /// <summary>The animation events: a method called when a state starts, or when its clip ends.</summary>
        public Dictionary<string, string> enterEvents { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> endEvents { get; } = new Dictionary<string, string>();

        /// <summary>The name of a state the controller knows, from its hash.</summary>
        internal string NameOf(int hash)
        {
            return new[] { defaultState }.Concat(exits.Keys).Concat(exits.Values).Concat(integerStates.Values.SelectMany(s => s)).Concat(passes.Values)
                .Concat(exitsWhenFalse.Keys).Concat(exitsWhenFalse.Values.Select(e => e[1]))
                .FirstOrDefault(n => n != null && Animator.StringToHash(n) == hash);
        }
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> added = new List<AnimationEvent>();

        public AnimationEvent[] events
        {
            get { return added.ToArray(); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            added.Add(evt);
        }

        /// <summary>The methods its events at time 0 call.</summary>
        internal List<string> FunctionsAtStart()
        {
            return added.Where(e => e.time == 0).Select(e => e.functionName).ToList();
        }
    }

    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
    }

    /// <summary>A set of layers (bit n for layer n), as an int.</summary>
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { m_Mask = intVal };
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    /// <summary>Base of the attributes that change how a field shows in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    /// <summary>Where a script is listed in the editor's component menu.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    /// <summary>A method the editor lists in the component's context menu.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>AddComponent adds the named components first, when the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call?.Invoke();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call?.Invoke(arg0);
        }
    }

    public class UnityEvent<T0, T1>
    {
        readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in listeners.ToArray())
                call?.Invoke(arg0, arg1);
        }
    }
}
