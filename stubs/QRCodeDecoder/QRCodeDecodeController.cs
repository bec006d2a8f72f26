// Stand-in for the QR-decoder asset's controller (outside code, from the asset store): a
// MonoBehaviour that opens the phone's camera (WebCamTexture), reads a frame every few frames and
// decodes it with ZXing.Net; the first code read is raised once as onQRScanFinished.
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;

public class QRCodeDecodeController : MonoBehaviour
{
    public delegate void QRScanFinished(string dataText);

    /// <summary>Frames between two reads of the camera.</summary>
    const int FramesPerScan = 5;

    /// <summary>Raised once with a code's text; scanning then waits for Reset or StartWork.</summary>
    public event QRScanFinished onQRScanFinished;

    readonly BarcodeReaderGeneric reader = new BarcodeReaderGeneric
    {
        Options = new DecodingOptions
        {
            PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE },
            TryHarder = true
        }
    };

    WebCamTexture webCam;
    bool working;
    bool decoded;
    int framesToScan;

    void Start()
    {
        if (!working)
            StartWork();
    }

    /// <summary>Opens the camera and scans its frames until a code is read.</summary>
    public void StartWork()
    {
        if (webCam == null)
            webCam = new WebCamTexture();
        if (!webCam.isPlaying)
            webCam.Play();
        working = true;
        decoded = false;
        framesToScan = FramesPerScan;
    }

    /// <summary>Stops scanning and closes the camera.</summary>
    public void StopWork()
    {
        working = false;
        if (webCam != null)
            webCam.Stop();
    }

    /// <summary>Forgets the code read and scans again.</summary>
    public void Reset()
    {
        StartWork();
    }

    void Update()
    {
        if (!working || decoded || webCam == null || !webCam.isPlaying)
            return;
        if (--framesToScan > 0)
            return;
        framesToScan = FramesPerScan;
        string text = Decode();
        if (text == null)
            return;
        decoded = true;
        QRScanFinished finished = onQRScanFinished;
        if (finished != null)
            finished(text);
    }

    void OnDestroy()
    {
        StopWork();
    }

    /// <summary>The text of a QR code in the camera's frame; null when there is none.</summary>
    string Decode()
    {
        int width = webCam.width;
        int height = webCam.height;
        Color32[] pixels = webCam.GetPixels32();
        // The frame's rows run from the bottom up; ZXing reads an image from the top row down.
        byte[] rgba = new byte[width * height * 4];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Color32 c = pixels[(height - 1 - y) * width + x];
                int i = (y * width + x) * 4;
                rgba[i] = c.r;
                rgba[i + 1] = c.g;
                rgba[i + 2] = c.b;
                rgba[i + 3] = c.a;
            }
        }
        Result result = reader.Decode(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
        return result == null ? null : result.Text;
    }
}
