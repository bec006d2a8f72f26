// Stand-in for the native gallery plugin's picker (a device, not rebuilt): the picked image is the
// file the host's --gallery option names; with none the pick is cancelled.
using System;
using UnityEngine;

public class imagePicker : MonoBehaviour
{
    static string galleryImage;

    public bool isImagePortrait;
    public Texture2D imageSelected;

    /// <summary>The host's device input: the picture the user picks in the gallery (null: none).</summary>
    public static void SetGalleryImage(string path)
    {
        galleryImage = path;
    }

    /// <summary>Opens the gallery; the pick comes in a later frame.</summary>
    public void OnPressShowPicker(Action picked, Action cancelled)
    {
        Engine.Post(() =>
        {
            Texture2D image = new Texture2D(2, 2);
            if (galleryImage == null || !System.IO.File.Exists(galleryImage) || !image.LoadImage(System.IO.File.ReadAllBytes(galleryImage)))
            {
                Debug.Log("imagePicker: cancelled");
                if (cancelled != null)
                    cancelled();
                return;
            }
            imageSelected = image;
            isImagePortrait = image.height > image.width;
            picked();
        });
    }
}
