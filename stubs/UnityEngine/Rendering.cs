// Stand-in for Unity's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer,
// LineRenderer), ParticleSystem and GL: they hold what the scripts set and draw nothing. A renderer
// is visible while its object is active and in front of an enabled camera; a plugin's render event
// runs at once, on the main thread (there is no render thread here).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;

        public bool enabled { get; set; } = true;

        /// <summary>The renderer's own material (a blank one with the standard shader until set).</summary>
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material(Shader.Find("Standard")) { name = gameObject.name + " (Instance)" }); }
            set { m_Material = value; }
        }

        public Material sharedMaterial
        {
            get { return material; }
            set { material = value; }
        }

        public Material[] sharedMaterials
        {
            get { return new[] { sharedMaterial }; }
        }

        /// <summary>In view of an enabled camera (its object's position, for the renderer's bounds).</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                    return false;
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.Sees(transform.position))
                        return true;
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>A line through its points (two at the start, at the origin), in its object's space.</summary>
    public class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public float widthMultiplier { get; set; } = 1f;

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public void SetPositions(Vector3[] points)
        {
            positions.Clear();
            positions.AddRange(points);
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>A view of the system's emission, as Unity's module structs are.</summary>
        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.emitting; }
                set { system.emitting = value; }
            }
        }

        /// <summary>A view of the system's main settings.</summary>
        public struct MainModule
        {
            internal ParticleSystem system;

            public Color startColor
            {
                get { return system.color; }
                set { system.color = value; }
            }
        }

        internal bool emitting = true;
        internal Color color = Color.white;

        public MainModule main
        {
            get { return new MainModule { system = this }; }
        }

        public bool isPlaying { get; private set; }

        public EmissionModule emission
        {
            get { return new EmissionModule { system = this }; }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class GL
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void RenderingEvent(int eventId);

        /// <summary>Calls a native plugin's render event (void f(int eventId)) with eventID.</summary>
        public static void IssuePluginEvent(IntPtr callback, int eventID)
        {
            if (callback == IntPtr.Zero)
                return;
            Marshal.GetDelegateForFunctionPointer<RenderingEvent>(callback)(eventID);
        }
    }
}

namespace UnityEngine
{
    [System.Flags]
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    /// <summary>Copies between render textures with a material's shader; nothing is drawn here, so the target keeps what it had.</summary>
    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
        }
    }

    /// <summary>
    /// Unity's immediate-mode GUI, drawn in OnGUI: nothing is drawn and the host has no touch
    /// screen, so a button is never pressed.
    /// </summary>
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    /// <summary>A serialized look for the immediate-mode GUI, which nothing here draws.</summary>
    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public static class GUILayout
    {
        public static bool Button(string text)
        {
            return false;
        }
    }
}
