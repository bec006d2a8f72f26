using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The crop interface of the profile photo: it takes the picked image and cuts the centred square
/// out of it, shown in resultImage.
/// </summary>
public class CropImageHandler : MonoBehaviour
{
    public Image resultImage;

    private Texture2D image;
    private bool isPortrait;

    public void InitCropInterface(bool isImagePortrait, Texture2D imageSelected)
    {
        isPortrait = isImagePortrait;
        image = imageSelected;
    }

    public void Crop(Action onCropped)
    {
        int side = isPortrait ? image.width : image.height;
        int x = (image.width - side) / 2;
        int y = (image.height - side) / 2;
        Texture2D cropped = new Texture2D(side, side);
        cropped.SetPixels(image.GetPixels(x, y, side, side));
        cropped.Apply();
        resultImage.sprite = Sprite.Create(cropped, new Rect(0, 0, side, side), new Vector2(0.5f, 0.5f));
        onCropped();
    }
}
