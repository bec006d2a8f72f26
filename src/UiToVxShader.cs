using UnityEngine;
using UnityEngine.UI;

public class UiToVxShader : MonoBehaviour {

	Image img;

	// Use this for initialization
	void Start () {
		img = GetComponent<Image>();
		
	}
	
	// Update is called once per frame
	void Update () {

		// Copies the UI colour into the material every frame, so a tint change shows through
		// materials that read _Color.
		if(img == null)
			return;
		img.material.SetColor("_Color", img.color);
	}
}
