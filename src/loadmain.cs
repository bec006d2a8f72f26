/*
 * Turns XR off, wipes all saved preferences if resetplayerpref is set, and sets 60 fps only when
 * BatterySave is stored as 0, otherwise 30. After waittime seconds it fades out and loads scene
 * index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

public class loadmain : MonoBehaviour
{
	public bool resetplayerpref;

	public float waittime = 15f;

	private void Start()
	{
		XRSettings.enabled = false;
		if (resetplayerpref)
		{
			PlayerPrefs.DeleteAll();
		}
		Application.targetFrameRate = 30;
		if (PlayerPrefs.HasKey("BatterySave"))
		{
			if (PlayerPrefs.GetInt("BatterySave") == 0)
			{
				Application.targetFrameRate = 60;
			}
			else
			{
				Application.targetFrameRate = 30;
			}
		}
		Invoke("Load", waittime);
	}

	private void Load()
	{
		IZSingleton<FadeManager>.Instance.FadeOut(delegate
		{
			SceneManager.LoadScene(1);
		}, 1f, false);
	}

	private void Update()
	{
	}
}
