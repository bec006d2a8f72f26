/*
 * Shows a native device-camera preview as a textured plane on the GameObject this script is
 * attached to, through a platform bridge that Start picks for Android or iOS (none elsewhere).
 * Start copies the game camera's transform and projection onto a camera found on this object or an
 * ancestor, pushes the static settings into the bridge and only then starts the preview. Update
 * polls the bridge until it reports initialized, then wraps the native texture id in an external
 * Texture2D once, fits the plane and raises CameraPreviewInitedDelegate. Most static setters are
 * read only in Start, so they must be called before it runs. Zoom, vertical offset and plane
 * distance changes all go through RepositionPlane, which scales and places the plane to cover the
 * game camera's view.
 */
using System;
using System.Collections;
using UnityEngine;
using zalrinor.nativecamera;

[ExecuteInEditMode]
public class CameraPreview : MonoBehaviour
{
    // Camera Preview Resolution
    // 800x480 - medium
    // 1280x720 - high
    private static int mCameraPreviewWidth = 1280;
    /// <summary>
    /// Static, so shared by every instance; written by SetCameraPreviewSize and setQualityLevel,
    /// and overwritten in Update with the size the bridge actually delivers once the texture is
    /// created.
    /// </summary>
    private static int mCameraPreviewHeight = 720;
    /// <summary>
    /// Decides in Start whether reflectionCamera is enabled; setQualityLevel sets it false only for
    /// the low level.
    /// </summary>
    private static bool mUseReflectionComputation = true;
    // Face Detection Modus
    private static float faceDetectionPointX = 0.5f;
    /// <summary>
    /// Sent to the bridge in Start, and again from RepositionPlane with mVOffsetRelative added to
    /// the Y value.
    /// </summary>
    private static float faceDetectionPointY = 0.5f;
    /// <summary>
    /// Both flags are forwarded in Start; FaceDetected returns false unless at least one of them is
    /// set.
    /// </summary>
    private static bool useBuilInFaceDetection = false;
    private static bool useVisionFaceDetection = false;
    // Overscan for face detection
    private static int faceDetectionOverscan = 0;
    // Light Estimation and Brightness reading
    private static bool useLightEstimation = false;
    /// <summary>
    /// When false, GetBrightness returns -1 instead of asking the bridge.
    /// </summary>
    private static bool readBrightness = true;
    // QualityLevel of the Preview
    private static CameraPreviewQuality mQualityLevel = CameraPreviewQuality.CPQualityHigh;
    // Shader
    public Shader AndroidVideoBackgroundShader;
    public Camera gameCamera;
    // Reflection Stuff
    private Camera reflectionCamera;

    // Headplacement
    public static bool isHeadshot = false;

    /// <summary>
    /// Last texture id read from the bridge; -1 means none yet, and Update compares against it to
    /// notice a new id.
    /// </summary>
    private int nativeTextureId = -1;
    private INativeCameraBrige ncBridge;
    private Texture2D camTexture;
    /// <summary>
    /// Set only by polling the bridge in Update; until it is true, Update makes no other bridge
    /// calls.
    /// </summary>
    private bool isInitialized = false;

    // GamecameraZoom 
    private float mPlaneDistance;
    /// <summary>
    /// Lower clamp for SetZoomLevel; SetVOffset raises or lowers it, while the upper clamp stays at
    /// mMaxZoom.
    /// </summary>
    private float mMinZoom = 1.0f;
    private float mMaxZoom = 5.0f;
    public float mVOffsetRelative = 0.0f;
    /// <summary>
    /// Multiplies both plane width and height in RepositionPlane.
    /// </summary>
    public float mCurrentZoomLevel = 1.0f;

    public delegate void StartUpEvent(object sender, EventArgs e);
    /// <summary>
    /// Raised once, from Update, on the frame the external texture is first created.
    /// </summary>
    public event StartUpEvent CameraPreviewInitedDelegate;

    void Start()
    {
        // First create the plugin
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                ncBridge = new AndroidNativeCameraBrige();
                break;
            case RuntimePlatform.IPhonePlayer:
                ncBridge = new IOSNativeCameraBrige();
                break;
            // A null bridge (editor or desktop) makes every bridge call below be skipped and the
            // getters return their defaults.
            default:
                ncBridge = null;
                break;
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // because the camera preview should work with just one camera we have to
        // duplicate the main camera and ignore it
        if (reflectionCamera == null)
        {
            // If neither this object nor any ancestor has a Camera, Start stops here: no bridge
            // settings are sent and the preview never starts.
            reflectionCamera = FindCamera(gameObject);
            if (reflectionCamera == null)
            {
                return;
            }
        }

        if (gameCamera == null)
        {
            return;
        }

        // now copy the projection matrix
        reflectionCamera.transform.localPosition = gameCamera.transform.localPosition;
        reflectionCamera.transform.localRotation = gameCamera.transform.localRotation;
        reflectionCamera.transform.localScale = gameCamera.transform.localScale;

        reflectionCamera.fieldOfView = gameCamera.fieldOfView;
        reflectionCamera.nearClipPlane = gameCamera.nearClipPlane;
        reflectionCamera.farClipPlane = gameCamera.farClipPlane;

        // Low quality turns the reflection camera off; medium and high leave it on.
        reflectionCamera.enabled = mUseReflectionComputation;

        // default for the distance
        mPlaneDistance = gameCamera.farClipPlane - 0.01f;

        if (isEditor())
        {
            // The editor has no native texture, so only the plane geometry is set up.
            RepositionPlane();
        }
        else
        {
            try
            {
                if (ncBridge != null)
                {
                    // All settings go to the bridge before StartCameraPreview, so the native side
                    // starts with them.
                    ncBridge.SetCameraPreviewSize(mCameraPreviewWidth, mCameraPreviewHeight);
                    ncBridge.SetFaceDetection(useBuilInFaceDetection, useVisionFaceDetection);
                    ncBridge.SetFaceDetectionPoint(faceDetectionPointX, faceDetectionPointY);
                    ncBridge.SetFaceDetectionOverscan(faceDetectionOverscan);
                    ncBridge.SetLightEstimation(useLightEstimation);
                    ncBridge.SetReadBrightness(readBrightness);
                    // start Preview at last
                    ncBridge.StartCameraPreview();
                }
            }
            catch (Exception ex)
            {
                // A failure here is only logged; Update keeps polling the bridge for
                // initialization.
                Debug.LogException(ex, this);
            }
        }

        // start logging the profiling statistics
        if (Debug.isDebugBuild)
        {
            StartCoroutine(LogStatistics());
        }
    }

    void Update()
    {
        if (isEditor())
        {
            return;
        }

        // Two phases: poll IsInitialized each frame until true, then fetch the texture every
        // frame.
        if (ncBridge != null && isInitialized)
        {
            try
            {
                ncBridge.UpdateTexture();
                int texId = ncBridge.GetNativeTextureId();
                // -1 means the native side has no texture yet, so nothing is created or updated
                // this frame.
                if (texId != -1)
                {
                    if (texId != nativeTextureId)
                    {
                        // The first id creates the Texture2D; later changed ids only re-point the
                        // existing one.
                        if (camTexture == null)
                        {
                            // Adopt the size the device really delivers, so the texture and the
                            // aspect ratio in RepositionPlane match it rather than the requested
                            // size.
                            mCameraPreviewWidth = ncBridge.GetPreviewSizeWidth();
                            mCameraPreviewHeight = ncBridge.GetPreviewSizeHeight();

                            Debug.Log("nativeTextureID=" + texId);
                            Debug.Log("width=" + mCameraPreviewWidth);
                            Debug.Log("height=" + mCameraPreviewHeight);

                            // Wraps the native texture by id without mipmaps and with linear
                            // sampling; the pixels stay on the native side.
                            camTexture = Texture2D.CreateExternalTexture(mCameraPreviewWidth, mCameraPreviewHeight, TextureFormat.RGBA32, false, true, new IntPtr(texId));
                            gameObject.GetComponent<Renderer>().material.mainTexture = camTexture;
                            gameObject.GetComponent<Renderer>().material.shader = AndroidVideoBackgroundShader;
                            // Refit now that the real preview size is known.
                            RepositionPlane();

                            // trigger the event here
                            if (CameraPreviewInitedDelegate != null)
                                CameraPreviewInitedDelegate(this, EventArgs.Empty);
                        }
                        else
                        {
                            camTexture.UpdateExternalTexture(new IntPtr(texId));
                        }
                    }

                    nativeTextureId = texId;

                    // update the face position
                    isHeadshot = ncBridge.IsPointingHead();
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex, this);
            }
        }
        else if (ncBridge != null)
        {
            // Once this returns true, the branch above takes over and IsInitialized is no longer
            // polled here.
            isInitialized = ncBridge.IsInitialized();
        }
    }

    /// <summary>
    /// Pausing and resuming are forwarded to the bridge; any exception is swallowed.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        // on Desktop the CameraDevice is not initialized
        if (ncBridge != null)
        {
            try
            {
                if (pause)
                {
                    ncBridge.PauseCamera();
                }
                else
                {
                    ncBridge.ResumeCamera();
                }
            }
            catch { }
        }
    }
    void OnDestroy()
    {
        print("Script was destroyed");

        if (ncBridge != null)
        {
            try
            {
                // Any exception while closing is swallowed so destruction still completes.
                ncBridge.CloseCamera();
            }
            catch { }
        }
    }

    /// <summary>
    /// Sizes and places this object's plane at mPlaneDistance in front of the game camera so it
    /// covers the view with the preview's aspect ratio, mirrored by sensor orientation. Returns
    /// early without either camera.
    /// </summary>
    private void RepositionPlane()
    {
        if (reflectionCamera == null)
        {
            return;
        }

        if (gameCamera == null)
        {
            return;
        }

        int cameraPreviewWidth = GetCameraPreviewWidth();
        int cameraPreviewHeight = GetCameraPreviewHeight();

        // calculate intersection points
        Vector3 A_Top = gameCamera.ScreenToWorldPoint(new Vector3(gameCamera.pixelRect.x, gameCamera.pixelRect.x, mPlaneDistance));
        Vector3 A_Bottom = gameCamera.ScreenToWorldPoint(new Vector3(gameCamera.pixelRect.x, gameCamera.pixelRect.height, mPlaneDistance));
        Vector3 A_Right = gameCamera.ScreenToWorldPoint(new Vector3(gameCamera.pixelRect.width, gameCamera.pixelRect.x, mPlaneDistance));

        // height/width incl. Zoom: distance of A_Top and A_Bottom, A_Right
        float heightFloat = (A_Top - A_Bottom).magnitude * mCurrentZoomLevel;
        float widthFloat = (A_Top - A_Right).magnitude * mCurrentZoomLevel;

        // for wider phones then 16:9
        float screenRatioWH = (float)cameraPreviewWidth / (float)cameraPreviewHeight;
        float planeRatioWH = widthFloat / heightFloat;
        if (screenRatioWH > planeRatioWH)
        {
            widthFloat = heightFloat * screenRatioWH;
        }
        else
        {
            heightFloat = widthFloat / screenRatioWH;
        }

        // AFTER Calculation: Deficiency setting
        float heightOffset = heightFloat * mVOffsetRelative;

        // data vector3
        Vector3 vec_pos = gameObject.transform.localPosition;
        Vector3 vec_sca = gameObject.transform.localScale;

        // 90 is used without a bridge and is what the iOS bridge always returns.
        int sensorOrientation = 90;
        if (ncBridge != null)
        {
            sensorOrientation = ncBridge.GetSensorOrientation();
        }
        vec_pos.x = 0.0f;
        vec_pos.y = heightOffset;
        vec_pos.z = mPlaneDistance;
        // A negative scale mirrors the quad on that axis; combined with the 180° rotation about Z
        // below, 270 flips the other axis than every other orientation value.
        if (sensorOrientation == 270)
        {
            vec_sca.x = widthFloat;
            vec_sca.y = -heightFloat;
        }
        else
        {
            vec_sca.x = -widthFloat;
            vec_sca.y = heightFloat;
        }
        vec_sca.z = 1.0f;

        // write data vector3
        gameObject.transform.localPosition = vec_pos;
        gameObject.transform.localScale = vec_sca;
        gameObject.transform.localRotation = Quaternion.AngleAxis(180.0f, Vector3.forward);

        // Moves the face detection point by the same relative offset as the plane, only once the
        // bridge is initialized.
        if (ncBridge != null && ncBridge.IsInitialized())
        {
            ncBridge.SetFaceDetectionPoint(faceDetectionPointX, faceDetectionPointY + mVOffsetRelative);
        }
    }

    /// <summary>
    /// Walks up from g through its parents and returns the first Camera found, or null at the root.
    /// </summary>
    private Camera FindCamera(GameObject g)
    {
        var camera = g.GetComponent<Camera>();
        if (camera)
        {
            return camera;
        }
        if (g.transform.parent)
        {
            return FindCamera(g.transform.parent.gameObject);
        }
        return null;
    }

    /// <summary>
    /// True only for the Windows, macOS and Linux editors; every other platform takes the device
    /// path.
    /// </summary>
    private bool isEditor()
    {
        return Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.LinuxEditor;
    }

    #region Externals
    /// <summary>
    /// Only Start sends this to the bridge, and the iOS bridge ignores it; Update later replaces it
    /// with the delivered size.
    /// </summary>
    public static void SetCameraPreviewSize(int width, int height)
    {
        mCameraPreviewWidth = width;
        mCameraPreviewHeight = height;
    }

    public static int GetCameraPreviewWidth()
    {
        return mCameraPreviewWidth;
    }

    public static int GetCameraPreviewHeight()
    {
        return mCameraPreviewHeight;
    }

    /// <summary>
    /// Read only in Start, so it has to be called before the preview starts.
    /// </summary>
    public static void SetFaceDetection(bool enableBuiltInFaceDetection, bool enableVisionFaceDetection)
    {
        useBuilInFaceDetection = enableBuiltInFaceDetection;
        useVisionFaceDetection = enableVisionFaceDetection;
    }

    /// <summary>
    /// Read in Start and in every RepositionPlane call.
    /// </summary>
    public static void SetFaceDetectionPoint(float x, float y)
    {
        faceDetectionPointX = x;
        faceDetectionPointY = y;
    }

    public static void SetFaceDetectionOverscan(int overscan)
    {
        faceDetectionOverscan = overscan;
    }

    public bool IsInitialized()
    {
        return isInitialized;
    }

    /// <summary>
    /// Forwarded only once the bridge is initialized; the Android bridge ignores it.
    /// </summary>
    public void SetLensPosition(float position)
    {
        if (ncBridge != null && ncBridge.IsInitialized())
        {
            ncBridge.SetLensPosition(position);
        }
    }

    /// <summary>
    /// Light Estimation
    /// </summary>
    public static void SetLightEstimation(bool enable)
    {
        useLightEstimation = enable;
    }

    /// <summary>
    /// Returns -1 when light estimation is off, there is no bridge, or the bridge is not yet
    /// initialized.
    /// </summary>
    public float GetCameraLuminance()
    {
        if (useLightEstimation && ncBridge != null &&
            ncBridge.IsInitialized())
        {
            return ncBridge.GetCameraLuminance();
        }
        else
        {
            return -1.0f;
        }
    }

    public static void SetReadBrightness(bool enable)
    {
        readBrightness = enable;
    }

    public static bool GetReadBrightness()
    {
        return readBrightness;
    }

    /// <summary>
    /// Returns -1 when brightness reading is off, there is no bridge, or the bridge is not yet
    /// initialized.
    /// </summary>
    public float GetBrightness()
    {
        if (readBrightness && ncBridge != null &&
            ncBridge.IsInitialized())
        {
            return ncBridge.GetBrightness();
        }
        else
        {
            return -1.0f;
        }
    }

    /// <summary>
    /// Null until Update has seen the first valid native texture id.
    /// </summary>
    public Texture2D GetPreviewTexture()
    {
        return camTexture;
    }

    /// <summary>
    /// False until the bridge is initialized; the iOS bridge then always answers true.
    /// </summary>
    public bool GetTextureChanged()
    {
        if (ncBridge != null && ncBridge.IsInitialized())
        {
            return ncBridge.GetTextureChanged();
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Empty string until the bridge is initialized; the iOS bridge always returns an empty string.
    /// </summary>
    public string GetStats()
    {
        if (ncBridge != null && ncBridge.IsInitialized())
            return ncBridge.GetStats();
        else
            return String.Empty;
    }

    public IEnumerator LogStatistics()
    {
        yield return null;
    }

    #region Adjusting Zoom and Distance
    /// <summary>
    /// Applies the offset twice to get a new minimum zoom, then resets the zoom to that minimum.
    /// Example: offset 0.1 at zoom 1 gives 2 × 0.1 × 1 + 1 = 1.2, then 2 × 0.1 × 1.2 + 1 = 1.24. A
    /// negative offset gives a minimum below 1.
    /// </summary>
    public void SetVOffset(float offset)
    {
        mVOffsetRelative = offset;
        float calculatedZoomLevel = 2.0f * mVOffsetRelative * mCurrentZoomLevel + 1.0f;
        calculatedZoomLevel = 2.0f * mVOffsetRelative * calculatedZoomLevel + 1.0f;
        mMinZoom = calculatedZoomLevel;
        // updatePlane is false because RepositionPlane runs right after, once.
        SetZoomLevel(mMinZoom, false);
        RepositionPlane();
    }

    /// <summary>
    /// Clamps to mMaxZoom first and mMinZoom second, so when the minimum exceeds the maximum the
    /// minimum wins: offset 2 at zoom 1 gives 5 then 21, and zoom becomes 21.
    /// </summary>
    public void SetZoomLevel(float zoom, bool updatePlane = true)
    {
        mCurrentZoomLevel = zoom;
        if (mCurrentZoomLevel > mMaxZoom)
        {
            mCurrentZoomLevel = mMaxZoom;
        }
        if (mCurrentZoomLevel < mMinZoom)
        {
            mCurrentZoomLevel = mMinZoom;
        }

        if (updatePlane)
            RepositionPlane();
    }

    public float GetMinZoom()
    {
        return mMinZoom;
    }

    public float GetCurrentZoomLevel()
    {
        return mCurrentZoomLevel;
    }

    public float GetNormalizedBrightness()
    {
        return this.GetBrightness();
    }

    private float GetPlaneDistance()
    {
        return mPlaneDistance;
    }

    /// <summary>
    /// Takes effect immediately by refitting the plane at the new distance.
    /// </summary>
    public void SetPlaneDistance(float distance)
    {
        this.mPlaneDistance = distance;
        RepositionPlane();
    }
    #endregion

    /// <summary>
    /// Static and read by Start, so it must be called before Start; a level other than the three
    /// checked leaves size and reflection unchanged.
    /// </summary>
    public static void setQualityLevel(CameraPreviewQuality level)
    {
        mQualityLevel = level;
        if (level == CameraPreviewQuality.CPQualityLow)
        {
            // Resolution to Low
            mCameraPreviewWidth = 800;
            mCameraPreviewHeight = 480;
            // and switch of the reflection camera
            mUseReflectionComputation = false;
        }
        if(level == CameraPreviewQuality.CPQualityMedium)
        {
            mCameraPreviewWidth = 800;
            mCameraPreviewHeight = 480;
            mUseReflectionComputation = true;
        }
        if (level == CameraPreviewQuality.CPQualityHigh)
        {
            // Resolution to High
            mCameraPreviewWidth = 1280;
            mCameraPreviewHeight = 720;
            // and switch ON the reflection camera
            mUseReflectionComputation = true;
        }
    }

    /// <summary>
    /// False without a bridge, before initialization, or when both face detection flags are off;
    /// otherwise the bridge's head result.
    /// </summary>
    public bool FaceDetected()
    {
        if (ncBridge == null)
            return false;

        if (!ncBridge.IsInitialized())
            return false;

        if (useBuilInFaceDetection || useVisionFaceDetection)
            return ncBridge.IsPointingHead();
        else
            return false;
    }
    #endregion Externals
}
