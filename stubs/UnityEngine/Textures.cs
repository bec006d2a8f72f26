// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture, Sprite and Rect: a texture keeps
// its pixels (decoded by StbImageSharp, or set as Color32; JPEG files written by
// StbImageWriteSharp; an external texture copies those of the native texture it wraps), a sprite
// shows a part of one. No drawing.
using StbImageSharp;

namespace UnityEngine
{
    public struct Rect
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public Vector2 position
        {
            get { return new Vector2(x, y); }
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
        }

        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public class Texture : Object
    {
    }

    /// <summary>A texture a camera draws into; nothing is drawn here.</summary>
    public class RenderTexture : Texture
    {
    }

    public class Texture2D : Texture
    {
        internal Color[] pixels;

        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        /// <summary>
        /// A texture over a native one (a plugin's): its pixels are the native texture's, as the
        /// plugin stand-in that made it holds them.
        /// </summary>
        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, System.IntPtr nativeTex)
        {
            Texture2D texture = new Texture2D(width, height);
            texture.UpdateExternalTexture(nativeTex);
            return texture;
        }

        /// <summary>Points the texture at another native texture and takes its pixels.</summary>
        public void UpdateExternalTexture(System.IntPtr nativeTex)
        {
            Color32[] frame = NativeCameraPlugin.Pixels(nativeTex.ToInt32(), width, height);
            if (frame != null)
                SetPixels32(frame);
        }

        /// <summary>A new size; the pixels start blank.</summary>
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        /// <summary>A block of pixels, row by row from its bottom row.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                System.Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            System.Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>Sets every pixel, row by row from the bottom row; the array must hold width × height colours.</summary>
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
                throw new System.ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colors[i];
        }

        /// <summary>Every pixel, row by row from the bottom row.</summary>
        public Color32[] GetPixels32()
        {
            Color32[] colors = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
                colors[i] = pixels[i];
            return colors;
        }

        /// <summary>Uploads the pixels to the graphics card in Unity; here they are already in place.</summary>
        public void Apply()
        {
        }
    }

    public static class ImageConversion
    {
        /// <summary>The texture as a JPEG file (StbImageWriteSharp encodes it).</summary>
        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            byte[] rgba = new byte[tex.width * tex.height * 4];
            for (int y = 0; y < tex.height; y++)
            {
                for (int x = 0; x < tex.width; x++)
                {
                    Color32 c = tex.pixels[(tex.height - 1 - y) * tex.width + x];
                    int i = (y * tex.width + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            }
            using (System.IO.MemoryStream jpg = new System.IO.MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(rgba, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, jpg, 90);
                return jpg.ToArray();
            }
        }

        /// <summary>Replaces the texture's size and pixels with a PNG or JPEG image; false when it can't be read.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (System.Exception)
            {
                return false;
            }
            tex.Resize(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                    tex.pixels[y * image.Width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }
}
