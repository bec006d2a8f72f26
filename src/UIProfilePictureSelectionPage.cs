/*
 * Lets the player choose where a profile picture comes from; the camera and back buttons only
 * navigate to other pages.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProfilePictureSelectionPage : Page
{
    public imagePicker imagepicker;
    public CropImageHandler cropImageHandler;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void OnTakePictureButtonPressed()
    {
        ShowPage("TakePicturePage");
    }

    public void OnGalleryButtonPressed()
    {
        // The picker's callback first loads the selected image and its orientation into the crop
        // handler, then shows the crop page.
        imagepicker.OnPressShowPicker(() =>
        {
            cropImageHandler.InitCropInterface(imagepicker.isImagePortrait, imagepicker.imageSelected);
            ShowPage("CropImagePage");
        }, null);
    }
    public void OnBackButtonPressed()
    {
        ShowPage("ProfileSettingsPage");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
