/*
 * Shows on-screen camera lighting readings from the scene's CameraPreview: raw brightness,
 * normalized lux brightness and mean luminance. Awake turns light estimation off and brightness
 * reading on through static CameraPreview calls, then finds the instance. OnGUI polls all three
 * values on each GUI pass.
 */
using UnityEngine;

public class LightEstimationDebugger : MonoBehaviour
{
    private GUIStyle guiStyle = new GUIStyle(); //white

    CameraPreview mCameraPreview;

    void Awake()
    {
        CameraPreview.SetLightEstimation(false); 
        CameraPreview.SetReadBrightness(true); 

        mCameraPreview = FindObjectOfType<CameraPreview>(); 

        //styling
        guiStyle.fontSize = 40;
        guiStyle.normal.textColor = Color.white;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnGUI()
    {
        if (mCameraPreview)
        {
            float brightness = mCameraPreview.GetBrightness();
            float normalizedBright = mCameraPreview.GetNormalizedBrightness();
            GUI.Label(new Rect(20, 100, 200, 20), "Sensor/Meta Brightness: " + brightness, guiStyle);
            // Labels sit 50 pixels apart vertically (100, 150, 200) in 200x20 rects, drawn with
            // the 40-point white style set in Awake.
            GUI.Label(new Rect(20, 150, 200, 20), "Lux Brightness (Normalized): " + normalizedBright, guiStyle);
            float luminance = mCameraPreview.GetCameraLuminance();
            GUI.Label(new Rect(20, 200, 200, 20), "Mean Luminance: " + luminance, guiStyle);
        }
    }
}
