/*
 * Buttons switch to other pages by name through ShowPage; the buy button does nothing, and the
 * debug button also passes a scene name.
 */
using UnityEngine;

public class UIAddInceptorPage : Page
{
    public void OnScanQRCodeButtonPressed()
    {
        ShowPage("ScanQRCodePage");
    }

    public void OnMainMenuButtonPressed()
    {
        ShowPage("MainMenu");
    }

    public void OnBuyInceptorButtonPressed()
    {
    }
    public void OnToQuickMatchDebugButtonPressed()
    {
        ShowPage("IndoorOutdoorSelectionPage",Global.FPSMatchConfigurationSceneName);
    }
}
