/*
 * Opens the link under the last touch or click position on this object's UILabel.
 */
using Gamelogic;
using UnityEngine;

public class OnLinkClicked : GLMonoBehaviour
{
    public void OnClick()
    {
        var label = GetComponent<UILabel>();
        var url = label.GetUrlAtPosition(UICamera.lastWorldPosition);
        Application.OpenURL(url);
    }
}
