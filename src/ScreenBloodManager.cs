/*
 * Shows hit feedback: each Damage call reveals one hidden blood splat that fades out over one to
 * three seconds. It also plays a white flash and a red pulse on two overlay images. Start hides
 * every other child Image and collects it as a splat.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScreenBloodManager : MonoBehaviour {
	public Image Flash;
	public Image Flash2;

	List<Image> BloodSplat;

	// Use this for initialization
	void Start () {

		// Both flashes start fully transparent.
		Flash.color = new Color(0.75f,0,0,0);
		Flash2.color = new Color(0.75f,0,0,0);
		BloodSplat = new List<Image> ();
		foreach (Image img in GetComponentsInChildren<Image> ()) {
	
			// Every child Image except the two flashes is treated as a splat.
			if (img != Flash && img != Flash2) {
				
				img.color = new Color (0.75f,0,0, 0);
				img.enabled = false;
				BloodSplat.Add (img);

			}
		} 

	}
	

	Tweener bloodFlash;
	Tweener bloodFlash2;

	public void Damage(){

		// Only hidden splats can be chosen; once all are visible, a hit plays just the flashes.
		List<Image> selectable = new List<Image>();
		foreach (Image cSplat in BloodSplat) {
			if (!cSplat.enabled) {
				selectable.Add (cSplat);
			}
		}


		int rndBlood = 0;
        if (selectable.Count > 0)
        {
            rndBlood = Random.Range(0, selectable.Count);

            selectable[rndBlood].enabled = true;
            selectable[rndBlood].color = new Color(1, 1, 1, 1);

            // After the fade the splat is disabled again, which makes it selectable for a later
            // hit.
            selectable[rndBlood].DOColor(new Color(1, 1, 1, 0), Random.Range(1f, 3f)).OnComplete(() => {
                selectable[rndBlood].enabled = false;
            });
        }

        // Killing the running tweens lets rapid hits restart the flashes.
        if (bloodFlash != null) {
			bloodFlash.Kill ();
		}
		if (bloodFlash2 != null) {
			bloodFlash2.Kill ();
		}

		Flash.color = new Color(1,1,1,0.8f);
		bloodFlash = Flash.DOColor(new Color(1, 1, 1, 0), 0.2f);

		Flash2.color = new Color(1,0,0,0);
		// The red pulse rises to 0.75 alpha in 0.1 s, then falls to 0 in 0.15 s; it is reassigned
		// so the next Damage can kill the second step.
		bloodFlash2 = Flash2.DOColor(new Color(1,.25f,.25f,0.75f), 0.1f).OnComplete(()=>{ 

			bloodFlash2 = Flash2.DOColor(new Color(1, .2f, .2f, 0), 0.15f);

		});

	}

	void Update () {
		// The Space key triggers Damage.
		if (Input.GetKeyDown (KeyCode.Space)) {
			Damage ();
		}
	}

}
