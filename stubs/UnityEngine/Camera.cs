// Stand-in for Unity's WebCamTexture (the phone's camera as a texture): while it plays, its frames
// are the image the host names with --camera (decoded by ImageConversion.LoadImage), or black when
// no picture is in front of the camera.
using System.IO;

namespace UnityEngine
{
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
        static Texture2D DeviceFrame()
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
