using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Camera capture step. Taking a picture goes straight to cropping.
/// </summary>
public class UITakePicturePage : Page
{


    // Start is called before the first frame update
    void Start()
    {

    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }
    public void OnTakePictureButtonPressed()
    {
        ShowPage("CropImagePage");
    }

    public void OnBackPressed()
    {
        ShowPage("ProfileSettingsPage");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
