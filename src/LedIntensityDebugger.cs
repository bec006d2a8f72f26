/*
 * Shows on-screen readings of the camera preview's brightness and mean luminance, and of the
 * current weapon's LED intensity. Awake switches CameraPreview to brightness reading without light
 * estimation, then finds the preview instance. OnGUI polls all three values on every GUI pass.
 */
using UnityEngine;

public class LedIntensityDebugger : MonoBehaviour
{
    private GUIStyle guiStyle = new GUIStyle(); //white

    CameraPreview mCameraPreview;

    void Awake()
    {
        // These settings are static calls, so they are applied even when no CameraPreview instance
        // is found afterwards.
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
        // Without a preview, every label is skipped, including the weapon reading, which does not
        // itself use the preview.
        if (mCameraPreview)
        {
            float brightness = mCameraPreview.GetBrightness();
            GUI.Label(new Rect(20, 100, 200, 20), "Sensor/Meta Brightness: " + brightness, guiStyle);
            float luminance = mCameraPreview.GetCameraLuminance();
            GUI.Label(new Rect(20, 150, 200, 20), "Mean Luminance: " + luminance, guiStyle);

            var ledIntensity = GameManager.playerManager.CurrentWeapon.GetLedIntensity();
            GUI.Label(new Rect(20, 200, 200, 20), "LedIntensity: " + ledIntensity, guiStyle);
        }
    }
}
