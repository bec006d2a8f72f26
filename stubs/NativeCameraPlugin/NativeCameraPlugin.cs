// Stand-in for the native camera plugin NativeCameraPlugin (a device plugin, not rebuilt): the
// phone's camera as a native texture, with the plugin's face detection and light readings. Its
// frames are the image the host names with --camera (black without one), delivered at that
// image's size; the texture (id 1) exists once the camera has started and updated. No face
// detector runs here: whether a face is in front of the detection point is the host's setting
// (--face, `face on|off`), seen while the camera runs with a detector on. Brightness is the frame's
// mean luma (0 to 255), luminance the same from 0 to 1. The exported functions are in
// NativeCameraPlugin.c, which hands each call on to this class.
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public static class NativeCameraPlugin
{
    const int TextureId = 1;

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate int IntFunction();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate float FloatFunction();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void VoidFunction();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void IntArgument(int a);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void IntIntArguments(int a, int b);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void FloatFloatArguments(float a, float b);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate IntPtr TextFunction();

    [DllImport("NativeCameraPlugin")]
    static extern void nativecamera_bind(int slot, IntPtr function);

    /// <summary>The functions bound in the library, in its slot order (kept alive here).</summary>
    static Delegate[] functions;

    static int requestedWidth = 1280;
    static int requestedHeight = 720;
    static bool started;
    static bool paused;
    static bool updated;
    static bool textureChanged;
    static int frames;
    static bool builtInFaceDetection;
    static bool visionFaceDetection;
    static bool lightEstimation;
    static bool readBrightness;
    static float meanLuma = -1;
    static bool faceInView;

    /// <summary>The host's setting: a face is in front of the camera's detection point.</summary>
    public static void SetFaceInView(bool face)
    {
        faceInView = face;
    }

    /// <summary>A new run of the player: the camera is closed; the library is bound the first time.</summary>
    internal static void Reset()
    {
        requestedWidth = 1280;
        requestedHeight = 720;
        started = paused = updated = textureChanged = false;
        frames = 0;
        builtInFaceDetection = visionFaceDetection = lightEstimation = readBrightness = false;
        meanLuma = -1;
        if (functions == null)
            Bind();
    }

    static void Bind()
    {
        functions = new Delegate[]
        {
            new IntFunction(() => updated ? TextureId : -1),
            new IntFunction(() =>
            {
                bool changed = textureChanged;
                textureChanged = false;
                return changed ? 1 : 0;
            }),
            new IntIntArguments((w, h) =>
            {
                requestedWidth = w;
                requestedHeight = h;
            }),
            new IntFunction(() => started ? WebCamTexture.DeviceFrame().width : requestedWidth),
            new IntFunction(() => started ? WebCamTexture.DeviceFrame().height : requestedHeight),
            new IntFunction(() => 90),
            new IntIntArguments((builtIn, vision) =>
            {
                builtInFaceDetection = builtIn != 0;
                visionFaceDetection = vision != 0;
            }),
            new FloatFloatArguments((x, y) => { }),
            new IntArgument(overscan => { }),
            new IntFunction(() => started ? 1 : 0),
            new IntFunction(() => started && (builtInFaceDetection || visionFaceDetection) && faceInView ? 1 : 0),
            new IntArgument(eventId =>
            {
                started = true;
                paused = false;
                meanLuma = -1;
                Debug.Log("NativeCameraPlugin: camera started, " + WebCamTexture.DeviceFrame().width + "x" + WebCamTexture.DeviceFrame().height);
            }),
            new IntArgument(eventId =>
            {
                if (!started || paused)
                    return;
                updated = true;
                textureChanged = true;
                frames++;
            }),
            new VoidFunction(() => paused = true),
            new VoidFunction(() => paused = false),
            new VoidFunction(() =>
            {
                started = updated = false;
                Debug.Log("NativeCameraPlugin: camera closed");
            }),
            new TextFunction(() => Marshal.StringToCoTaskMemAnsi("frames " + frames + (paused ? ", paused" : ""))),
            new IntArgument(enable => lightEstimation = enable != 0),
            new FloatFunction(() => lightEstimation && started ? MeanLuma() / 255f : -1f),
            new IntArgument(enable => readBrightness = enable != 0),
            new FloatFunction(() => readBrightness && started ? MeanLuma() : -1f)
        };
        try
        {
            for (int slot = 0; slot < functions.Length; slot++)
                nativecamera_bind(slot, Marshal.GetFunctionPointerForDelegate(functions[slot]));
        }
        catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
        {
            Debug.LogWarning("NativeCameraPlugin stand-in not loaded: " + e.Message);
        }
    }

    /// <summary>The mean luma of the camera's frame, 0 to 255.</summary>
    static float MeanLuma()
    {
        if (meanLuma < 0)
        {
            Color32[] pixels = WebCamTexture.DeviceFrame().GetPixels32();
            double sum = 0;
            foreach (Color32 p in pixels)
                sum += 0.299 * p.r + 0.587 * p.g + 0.114 * p.b;
            meanLuma = pixels.Length == 0 ? 0 : (float)(sum / pixels.Length);
        }
        return meanLuma;
    }

    /// <summary>The native texture's pixels at width × height (nearest pixel), or null for a texture it did not make.</summary>
    internal static Color32[] Pixels(int nativeTexture, int width, int height)
    {
        if (nativeTexture != TextureId || !updated)
            return null;
        Texture2D frame = WebCamTexture.DeviceFrame();
        Color32[] source = frame.GetPixels32();
        Color32[] scaled = new Color32[width * height];
        for (int y = 0; y < height; y++)
        {
            int sy = y * frame.height / height;
            for (int x = 0; x < width; x++)
                scaled[y * width + x] = source[sy * frame.width + x * frame.width / width];
        }
        return scaled;
    }
}
