// Stand-in for the TextureScale script (outside code): resizes a texture in place, each new pixel
// blended from the four nearest old ones.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] old = tex.pixels;
        int oldWidth = tex.width;
        int oldHeight = tex.height;
        tex.Resize(newWidth, newHeight);
        for (int y = 0; y < newHeight; y++)
        {
            float v = newHeight > 1 ? (float)y / (newHeight - 1) * (oldHeight - 1) : 0;
            int y0 = (int)v;
            int y1 = Mathf.Min(y0 + 1, oldHeight - 1);
            for (int x = 0; x < newWidth; x++)
            {
                float u = newWidth > 1 ? (float)x / (newWidth - 1) * (oldWidth - 1) : 0;
                int x0 = (int)u;
                int x1 = Mathf.Min(x0 + 1, oldWidth - 1);
                Color bottom = Color.Lerp(old[y0 * oldWidth + x0], old[y0 * oldWidth + x1], u - x0);
                Color top = Color.Lerp(old[y1 * oldWidth + x0], old[y1 * oldWidth + x1], u - x0);
                tex.pixels[y * newWidth + x] = Color.Lerp(bottom, top, v - y0);
            }
        }
    }
}
