/*
 * Opens the URL set on the component when its click handler runs.
 */
using UnityEngine;

public class UrlLinkOpener : MonoBehaviour
{
    public string URL;
    public void OnClickOpenURL()
    {
        Application.OpenURL(URL);
    }

}
