/*
 * Uploads the image shown in resultImage as the player's new profile photo and returns to profile
 * settings. awaitEnd blocks further submits until the coroutine ends, one second after switching
 * pages. OnEnable clears it so a run that stopped early does not block the next visit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UISubmitImagePage : Page {
    public Image resultImage;
    private bool awaitEnd;
    // Use this for initialization
    void Start () {
        awaitEnd = false;
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        awaitEnd = false;
    }

    public void OnSubmitPressed()
    {
        Debug.Log("upload pressed");
        if (!awaitEnd)
        {
            Debug.Log("upload begun");
            awaitEnd = true;
            StartCoroutine(UploadImage());
        }
    }
    public void OnBackPressed()
    {
        ShowPage("ProfileSettingsPage");
    }

    IEnumerator UploadImage()
    {
        Debug.Log("upload coroutine started");
        Texture2D tex = resultImage.sprite.texture;
        Debug.Log("Texture Assigned");
        // The rescaled image is not taken from a return value; the same texture object is passed
        // to the upload afterwards.
        TextureScale.Bilinear(tex, 256, 256);
        Debug.Log("Rescale");
        yield return new WaitForSeconds(0.5f);
        IZSingleton<Player>.Instance.UploadNewPhoto(tex);
        Debug.Log("upload image to profile");
        yield return new WaitForSeconds(0.5f);
        ShowPage("ProfileSettingsPage");
        Debug.Log("gotopage");
        yield return new WaitForSeconds(1f);
        Debug.Log("await false");
        awaitEnd = false;
    }

    // Update is called once per frame
    void Update () {
	
	}
}
