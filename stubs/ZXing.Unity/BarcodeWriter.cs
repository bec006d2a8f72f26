// Stand-in for ZXing.Net's Unity binding (outside code): the non-generic BarcodeWriter whose Write
// gives UnityEngine.Color32 pixels. The ZXing.Net package does the encoding; this only turns the
// encoded matrix into black and white pixels.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    /// <summary>Encodes text (Format, Options) into width × height Color32 pixels ready for SetPixels32.</summary>
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }

    /// <summary>Black for a set module, white for the rest; rows from the bottom up as a Texture2D holds them, so the code shows upright.</summary>
    sealed class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            Color32 black = new Color32(0, 0, 0, 255);
            Color32 white = new Color32(255, 255, 255, 255);
            int width = matrix.Width;
            int height = matrix.Height;
            Color32[] pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                    pixels[y * width + x] = matrix[x, height - 1 - y] ? black : white;
            }
            return pixels;
        }
    }
}
