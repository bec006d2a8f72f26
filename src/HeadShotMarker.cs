using UnityEngine;
using UnityEngine.UI;

public class HeadShotMarker : MonoBehaviour
{
    Image img;
    float screenDetectionWidth, screenDetectionHeight;
    public Color FaceDetected, Undetected;
    public int androidOverscan, iOSOverscan;

    public float faceDetectionPointX = 0.5f;
    public float faceDetectionPointY = 0.5f;

    public bool overrideDebug = false;

    void Awake()
    {
#if UNITY_EDITOR
#elif UNITY_IOS
        // Enable Face detection
        CameraPreview.SetFaceDetection(true, true);
        // set the detection center on the device position (for example downward left corner)
        CameraPreview.SetFaceDetectionPoint(faceDetectionPointX, faceDetectionPointY);
        // Custom overscan size on Android (it doesn't work on iOS)
        CameraPreview.SetFaceDetectionOverscan(androidOverscan);
#elif UNITY_ANDROID
        // Enable Face detection
        CameraPreview.SetFaceDetection(true, true);
        // set the detection center on the device position (for example downward left corner)
        CameraPreview.SetFaceDetectionPoint(faceDetectionPointX, faceDetectionPointY);
        // Custom overscan size on Android (it doesn't work on iOS)
        CameraPreview.SetFaceDetectionOverscan(androidOverscan);
#endif
        // Device screen dimensions
        int screenWidth = Screen.currentResolution.width;
        int screenHeight = Screen.currentResolution.height;

        // Camera preview dimensions
        int previewWidth = CameraPreview.GetCameraPreviewWidth();
        int previewHeight = CameraPreview.GetCameraPreviewHeight();

        // Face detector dimensions (in pixels)
        int detectionWidth = 25;
        int detectionHeight = 25;
        #region Map face detector dimensions from preview on the device screen
        screenDetectionWidth = ((float)detectionWidth / (float)previewWidth) * screenWidth;
        screenDetectionHeight = ((float)detectionHeight / (float)previewHeight) * screenHeight;
        #endregion
    }

    void Start()
    {
        img = GetComponent<Image>();
        if (img != null)
            img.color = Undetected;
        if (overrideDebug)
        {
            //ignore
        }
        else
        {
            if (!IZSingleton<Player>.Instance.playerData.debugMode)
                gameObject.SetActive(false);
        }
    }


    void Update()
    {


        if (img == null)
        {
            img = GetComponent<Image>();
        }
        else
        {
            if (CameraPreview.isHeadshot)
                img.color = FaceDetected;
            else
                img.color = Undetected;
        }

    }
}
