/*
 * Retry and back both reopen the pairing-in-progress page, the menu button goes to the main menu,
 * and support does nothing.
 */
using UnityEngine;

public class UIPairingFailurePage : Page
{
    public void OnTryAgainButtonPressed()
    {
        ShowPage("PairingInProgressPage");
    }

    public void OnCustomerSupportButtonPressed()
    {
    }

    public void OnBackButtonPressed()
    {
        ShowPage("PairingInProgressPage");
    }

    public void OnMenuButtonPressed()
    {
        ShowPage("MainMenu");
    }
}
