/*
 * Retry reopens the QR scanner, back goes to the add-device page, and support does nothing.
 */
using UnityEngine;

public class UIScanQRCodeFailurePage : UIVXPage {
    public void OnTryAgainButtonPressed()
    {
        ShowPage("ScanQRCodePage");
    }

    public void OnCustomerSupportButtonPressed()
    {
    }

    public void OnBackButtonPressed()
    {
        ShowPage("AddInceptorPage");
    }
}
