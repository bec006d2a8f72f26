/*
 * Profile photo crop flow: the crop button asks CropImageHandler to crop and, when it calls back,
 * shows the result image and the upload popup. Upload passes the result sprite's texture through
 * TextureScale.Bilinear at 256×256, hides the UI, waits briefly, sends the texture to
 * Player.UploadNewPhoto and returns to profile settings.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UICropImagePage : Page
{
	public CropImageHandler cropimageHandler;

	public GameObject UploadPopUp;

	public Image resultImage;

	private void Start()
	{
	}

	public void OnCropButtonPressed()
	{
		cropimageHandler.Crop(delegate
		{
			resultImage.gameObject.SetActive(true);
			UploadPopUp.SetActive(true);
		});
	}

	public void OnUploadPressed()
	{
		StartCoroutine(UploadImage());
	}

	private IEnumerator UploadImage()
	{
		// The texture object taken from the sprite is the same one handed to both
		// TextureScale.Bilinear and UploadNewPhoto.
		Texture2D tex = resultImage.sprite.texture;
		resultImage.gameObject.SetActive(false);
		TextureScale.Bilinear(tex, 256, 256);
		UploadPopUp.SetActive(false);
		// Waits 0.25 s after hiding the popup and before the upload call.
		yield return new WaitForSeconds(0.25f);
		IZSingleton<Player>.Instance.UploadNewPhoto(tex);
		ShowPage("ProfileSettingsPage");
	}

	public void OnCancelPressed()
	{
		UploadPopUp.SetActive(false);
	}

	public void OnBackPressed()
	{
		ShowPage("ProfileSettingsPage");
	}

	private void Update()
	{
	}
}
