/*
 * Back button on the map screen that loads the menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIGameMapPage : MonoBehaviour
{
	public void OnBackPressed()
	{
		SceneManager.LoadScene(Global.menuSceneName);
	}
}
