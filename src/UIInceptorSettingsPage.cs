/*
 * Settings page for the Inceptor device. On each enable it resets the single-press guard and
 * labels the reset button from InceptorManagerv2's ready state. OnResetInceptorPressed confirms
 * and forgets a device that is ready. For a signed-in user it instead starts a reconnect and
 * relabels once the device is ready, and anonymous users are sent to a warning page.
 * checkTemporaryActivation switches between the owner controls and the buy controls depending on
 * whether the user is anonymous.
 */
using Firebase.Auth;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIInceptorSettingsPage : Page
{
    public GameObject shareInceptorButton;
    public GameObject sellInceptorButton;
    public GameObject overConnectText;
    public GameObject buyobjsContainer;
    /// <summary>
    /// Blocks repeat reset presses until the popup is answered or the reconnect has started;
    /// cleared again on each enable.
    /// </summary>
    private bool pressedOnce;

    public Text resetOrConfigureInceptorLabel;
    public UILabel playerInformations;

    public string url = "http://store.example";

    /// <summary>
    /// Shown on the button while a device is ready; conStr is shown otherwise.
    /// </summary>
    public string resStr = "RESET INCEPTOR";
    public string conStr = "FORGET INCEPTOR";

    public void Start()
    {
    }

    /// <summary>
    /// A non-anonymous user gets the share and sell view, and an anonymous user gets the buy view.
    /// </summary>
    public void checkTemporaryActivation()
    {
        if (!Auth.Instance.IsAnonymous)
        {
            changeInterface(true);
        }
        else
        {
            changeInterface(false);
        }
    }

    public void OnBuyNowClick()
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// True shows the share and sell buttons and hides the buy text and container; false does the
    /// opposite.
    /// </summary>
    public void changeInterface(bool hasQR)
    {
        if (hasQR)
        {
            Debug.Log("Got inceptor");
            overConnectText.SetActive(false);
            buyobjsContainer.SetActive(false);
            shareInceptorButton.SetActive(true);
            sellInceptorButton.SetActive(true);
        }
        else
        {
            Debug.Log("Has not inceptor");
            overConnectText.SetActive(true);
            buyobjsContainer.SetActive(true);
            shareInceptorButton.SetActive(false);
            sellInceptorButton.SetActive(false);
        }

    }


    void UpdatePage()
    {
        if (InceptorManagerv2.Instance.IsInceptorReady)
        {
            resetOrConfigureInceptorLabel.text = resStr;
        }
        else
        {
            resetOrConfigureInceptorLabel.text = conStr;
        }

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        pressedOnce = false;
        UpdatePage();
    }

    public void OnResetInceptorPressed()
    {
        if (!pressedOnce)
        {
            pressedOnce = true;
            if (InceptorManagerv2.Instance.IsInceptorReady)
            {
                // Confirmation popup sized 720 by 640. pressedOnce stays set until YES or No is
                // pressed, so further presses are ignored while it is open.
                PopupComposer resetInceptorPopup = new PopupComposer("Forget Inceptor", "Are you sure", false, null, new Vector2(720f, 640f));
                resetInceptorPopup.buttons = new List<PopUpButton>
                {
                    new PopUpButton("YES", () =>
                    {
                        PopupManager.Instance.HidePopup(resetInceptorPopup);
                        // The connecting state is cleared and the device forgotten before the
                        // label is refreshed from the new ready state.
                        BatteryManager.setIsConnecting(false);
                        InceptorManagerv2.Instance.ForgetDevice();
                        UpdatePage();
                        pressedOnce = false;
                    }),
                    new PopUpButton("No", () =>
                    {
                        PopupManager.Instance.HidePopup(resetInceptorPopup);
                        pressedOnce = false;
                    }),

                };
                PopupManager.Instance.ShowMessageBox(resetInceptorPopup);
            }
            else if (!Auth.Instance.IsAnonymous)
            {
                // ForgetDevice is called before reconnecting only when a "currentInceptor" key
                // exists in PlayerPrefs.
                if (PlayerPrefs.HasKey("currentInceptor"))
                {
                    InceptorManagerv2.Instance.ForgetDevice();
                }

                InceptorConfigManager.Instance.Reconnect();
                StartCoroutine(IsInceptorReconnected());
                // The guard is released at once, while the coroutine keeps running and relabels
                // the button once the device reports ready.
                pressedOnce = false;
            }
            else
            {
                ShowPage("TacticalUserWarning");
            }
        }
    }

    /// <summary>
    /// Checks once per frame with no time limit until the device is ready, then updates the label.
    /// </summary>
    IEnumerator IsInceptorReconnected()
    {
        while (!InceptorManagerv2.Instance.IsInceptorReady)
        {
            yield return null;
        }
        UpdatePage();
    }

    public void OnReconnectionPressed()
    {
        InceptorConfigManager.Instance.Connect();
    }

    public void OnShareQRCodePressed()
    {
        ShowPage("ShareQRCode");
    }

    public void OnSellQRCodePressed()
    {
        ShowPage("SellQRCode");
    }

    public void OnBackButtonPressed()
    {
        StopCoroutine(IsInceptorReconnected());
        PageManager.Instance.ShowPreviousPage();
    }

}
