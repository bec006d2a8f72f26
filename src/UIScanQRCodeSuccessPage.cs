using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Navigates nowhere. It only inherits the UIPage transition behaviour.
/// </summary>
public class UIScanQRCodeSuccessPage : UIPage
{
    public UIScanQRCodeSuccessPage()
    {

    }
    // Start is called before the first frame update
    void Start()
    {

    }

    void ShowNextPage()
    {
    }
}
