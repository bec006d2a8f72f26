using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Hooks for UI events that forward to the shared SoundManager.
/// </summary>
public class ClickSoundManager : MonoBehaviour {


	// Use this for initialization
	void Start () {
	}

    public void ClickSFX()
    {
        IZSingleton<SoundManager>.Instance.ButtonPressed();
    }

    public void ChangeClass()
    {
        IZSingleton<SoundManager>.Instance.ChangeClass();
    }



    // Update is called once per frame
    void Update () {
		
	}


}
