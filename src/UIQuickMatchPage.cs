/*
 * Quick match menu whose create button gates match setup: anonymous users go to a warning page,
 * and players whose inceptor is not ready are sent into the connection flow without any
 * navigation.
 */
using UnityEngine;
public class UIQuickMatchPage : Page
{
    public void OnBackButtonPressed()
    {
        ShowPage("MainMenu");

    }

    public void OnOptionsButtonPressed()
    {
        ShowPage("OptionPage");
    }

    public void OnCreateMatchButtonPressed()
    {
        if (Auth.Instance.IsAnonymous)
        {
            ShowPage("TacticalUserWarning");
        }
        else if (!InceptorManagerv2.Instance.IsInceptorReady)
        {
            Debug.Log("GlobalGameManager.player.hasInceptor" + GlobalGameManager.player.hasInceptor);
            Debug.Log("InceptorManagerv2.Instance.IsInceptorReady"+ InceptorManagerv2.Instance.IsInceptorReady);
            InceptorConfigManager.Instance.StartBleAndConnectToInceptor();
        }
        else
        {
            // Passes the configuration scene name along with the target page, then calls QKBooking
            // after ShowPage returns.
            ShowPage("IndoorOutdoorSelectionPage", Global.FPSMatchConfigurationSceneName);
            QuickMatchDataConnection.Instance.QKBooking();
        }
    }
}
