/*
 * Moves on to the main menu as soon as this page has finished showing.
 */
using UnityEngine;

public class UIPairingSuccessPage : UIVXPage
{
    // Use this for initialization
    void Start()
    {
        pageTweener.OnShow += (_) =>
        {
            ShowPage("MainMenu");
        };
    }
}
