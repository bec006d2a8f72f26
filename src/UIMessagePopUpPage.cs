/*
 * Shows or hides a message popup by switching its panel GameObject on or off.
 */
using UnityEngine;

public class UIMessagePopUpPage : MonoBehaviour
{
    public GameObject panel;

    public void ShowMessage(string message)
    {
        panel.SetActive(true);
    }

    public void HideMessage()
    {
        panel.SetActive(false);
    }
}
