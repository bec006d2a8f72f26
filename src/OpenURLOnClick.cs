using UnityEngine;


/// <summary>
/// Attaching this script to a label allows you to open up the specified URL when the label is clicked on.
/// </summary>

public class OpenURLOnClick : MonoBehaviour
{
	void OnClick ()
	{
		UILabel lbl = GetComponent<UILabel>();
		
		if (lbl != null)
		{
			// Finds the link under the last click or touch; a spot with no link opens nothing.
			string url = lbl.GetUrlAtPosition(UICamera.lastWorldPosition);
			if (!string.IsNullOrEmpty(url)) Application.OpenURL(url);
		}
	}
}
