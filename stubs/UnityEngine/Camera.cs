// Stand-in for Unity's Camera (a perspective camera at its transform, looking down its z axis over
// the whole screen: the math of its screen and world points, no drawing) and WebCamTexture (the
// phone's camera as a texture): while it plays, its frames are the image the host names with
// --camera (decoded by ImageConversion.LoadImage), or black when no picture is in front of the
// camera.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public class Camera : Behaviour
    {
        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public DepthTextureMode depthTextureMode { get; set; }

        /// <summary>The shader the camera draws with in place of the objects' own ones (kept; nothing is drawn).</summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            replacementShader = shader;
        }

        Shader replacementShader;

        /// <summary>A world point in the view: 0 to 1 from the bottom left, z its distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 screen = WorldToScreenPoint(position);
            return new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z);
        }

        /// <summary>The vertical field of view, in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>Half the view's height when the camera is orthographic (kept; this camera draws nothing).</summary>
        public float orthographicSize { get; set; } = 5f;
        /// <summary>Null: the camera draws to the screen.</summary>
        public RenderTexture targetTexture { get; set; }
        /// <summary>The part of the screen the camera draws to, 0 to 1 (kept; nothing is drawn).</summary>
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public Rect pixelRect
        {
            get { return new Rect(0, 0, Screen.width, Screen.height); }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>The view's width over its height.</summary>
        public float aspect
        {
            get { return (float)pixelWidth / pixelHeight; }
        }

        float HalfHeightAt(float distance)
        {
            return distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        /// <summary>
        /// A screen point (pixels from the bottom left; z is the distance in front of the camera)
        /// in the world.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x / pixelWidth * 2 - 1) * halfWidth, (position.y / pixelHeight * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A world point on the screen: pixels from the bottom left, z its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            if (halfHeight == 0)
                return new Vector3(pixelWidth / 2f, pixelHeight / 2f, local.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3((local.x / halfWidth + 1) / 2 * pixelWidth, (local.y / halfHeight + 1) / 2 * pixelHeight, local.z);
        }

        /// <summary>The ray from the near plane through a screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }

        /// <summary>Whether a world point is in the camera's view, between its near and far planes.</summary>
        internal bool Sees(Vector3 position)
        {
            Vector3 screen = WorldToScreenPoint(position);
            return screen.z >= nearClipPlane && screen.z <= farClipPlane && screen.x >= 0 && screen.x <= pixelWidth && screen.y >= 0 && screen.y <= pixelHeight;
        }
    }

    public class WebCamTexture : Object
    {
        /// <summary>Unity's size for a camera texture that has no frame yet.</summary>
        const int NoFrameSize = 16;
        const int BlankWidth = 640;
        const int BlankHeight = 480;

        static string deviceImage;
        static Texture2D deviceFrame;

        /// <summary>The host's --camera image: what the phone's camera sees; null for nothing (black frames).</summary>
        public static void SetDeviceImage(string path)
        {
            deviceImage = path;
            deviceFrame = null;
        }

        /// <summary>The camera's frame, read from the device image the first time it is asked for.</summary>
        internal static Texture2D DeviceFrame()
        {
            if (deviceFrame != null)
                return deviceFrame;
            if (deviceImage != null)
            {
                Texture2D image = new Texture2D(1, 1);
                if (File.Exists(deviceImage) && image.LoadImage(File.ReadAllBytes(deviceImage)))
                {
                    deviceFrame = image;
                    return deviceFrame;
                }
                Debug.LogWarning("Camera image can't be read: " + deviceImage);
            }
            deviceFrame = new Texture2D(BlankWidth, BlankHeight);
            for (int i = 0; i < deviceFrame.pixels.Length; i++)
                deviceFrame.pixels[i] = new Color(0, 0, 0, 1);
            return deviceFrame;
        }

        public bool isPlaying { get; private set; }

        /// <summary>The frame's width while the camera plays; 16 before it delivers frames.</summary>
        public int width
        {
            get { return isPlaying ? DeviceFrame().width : NoFrameSize; }
        }

        /// <summary>The frame's height while the camera plays; 16 before it delivers frames.</summary>
        public int height
        {
            get { return isPlaying ? DeviceFrame().height : NoFrameSize; }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>The current frame's pixels, row by row from the bottom row (black when the camera is off).</summary>
        public Color32[] GetPixels32()
        {
            if (isPlaying)
                return DeviceFrame().GetPixels32();
            Color32[] black = new Color32[NoFrameSize * NoFrameSize];
            for (int i = 0; i < black.Length; i++)
                black[i] = new Color32(0, 0, 0, 255);
            return black;
        }
    }
}
