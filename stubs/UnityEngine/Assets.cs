// Stand-ins for Unity's asset and inspector types the scripts name: ScriptableObject, Material,
// Shader, AnimationCurve, Animator (keeps its parameters; plays no animation: a state it is told to
// play becomes its current state), its controller and clips, LayerMask and the attributes.
using System;
using System.Collections.Generic;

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

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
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

        /// <summary>A value every shader reads; nothing is drawn here.</summary>
        public static void SetGlobalFloat(string name, float value)
        {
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

    public class AnimationCurve
    {
        public WrapMode postWrapMode { get; set; }
    }

    public class Animator : Behaviour
    {
        internal readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, float> numbers = new Dictionary<string, float>();
        int currentState;

        /// <summary>No controller asset is here: a blank one, with no clips.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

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

        public void SetInteger(string name, int value)
        {
            numbers[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            numbers[name] = value;
        }

        /// <summary>The state becomes the current one at once: no clip plays to move on from it.</summary>
        public void Play(int stateNameHash)
        {
            currentState = stateNameHash;
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration)
        {
            currentState = stateHashName;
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
        }

        /// <summary>The state last played; before any, a state with no name (hash 0).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(currentState);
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
        public AnimationClip[] animationClips { get; } = new AnimationClip[0];
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt)
        {
            events.Add(evt);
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

    [AttributeUsage(AttributeTargets.Field)]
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
}
