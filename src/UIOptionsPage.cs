/*
 * Options page that restores the sound and music sliders from PlayerPrefs and shows the Facebook
 * and logout buttons from the user's stored state. It also handles battery saver, sound, Facebook
 * linking and sign-out. pressedOnce blocks repeat presses while a request is pending, and
 * isLoggingOut stops the back button during sign-out.
 */
using Firebase.Auth;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIOptionsPage : Page
{
    public GameObject signOutButton;
    public GameObject facebookButton;
    public GameObject logoutButton;
    public GameObject shareInceptorButton;
    private bool pressedOnce;

    public Slider soundVolume;
    public Slider musicVolume;
    public Text resetOrConfigureInceptorLabel;
    public string resStr = "RESET INCEPTOR";
    public string conStr = "CONNECT INCEPTOR";
    public UILabel playerInformations;

    bool isLoggingOut;
    public void Start()
    {
        // When a key is missing, both sliders fall back to 100.
        if (PlayerPrefs.HasKey("SFX"))
            soundVolume.value = PlayerPrefs.GetFloat("SFX");
        else
            soundVolume.value = 100;

        if (PlayerPrefs.HasKey("BGM"))
            musicVolume.value = PlayerPrefs.GetFloat("BGM");
        else
            musicVolume.value = 100;
    }

    /// <summary>
    /// For non-anonymous users, enables the share button when the QR code read succeeds and the
    /// expireAt read then fails or returns null. This method only ever enables the button;
    /// UserLogOut disables it.
    /// </summary>
    public void checkTemporaryAcFtivation()
    {
        if (!IZSingleton<Auth>.Instance.IsAnonymous)
        {
            IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { "usersPrivate", IZSingleton<Auth>.Instance.UserId, "activation", "qrcode" },
                (bool hasActivated, string qrcode) =>{

                Debug.Log("OPTIONS ACTIVATED "+ hasActivated);
                if (hasActivated)
                {
                    IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { "usersPrivate", IZSingleton<Auth>.Instance.UserId, "activation", "expireAt" },
                    (bool Success, string expiration) =>
                    {

                        // Reached only after the QR code read has reported success.
                        if (!Success || (Success && expiration == null))
                        {
                            shareInceptorButton.GetComponent<Button>().interactable = true;

                        }

                    });
                }
            });
        }
        
    }
       
    

    /// <summary>
    /// The Facebook button is hidden only when the user is non-anonymous, the read succeeds and the
    /// stored flag is true; every other path shows it. The logout button is set at once, while the
    /// Facebook result arrives later in the callback.
    /// </summary>
    void UpdatePage()
    {

        if (!IZSingleton<Auth>.Instance.IsAnonymous)
        {
            IZSingleton<DataConnection>.Instance.ReadValueAs<bool>(new string[] { "usersPrivate", IZSingleton<Auth>.Instance.UserId, "facebookConnected" },
            (bool Success, bool fbconnected) =>
            {

                if (Success)
                {

                    if (fbconnected)
                    {

                        facebookButton.SetActive(false);
                    }
                    else
                    {

                        facebookButton.SetActive(true);
                    }

                }
                else
                {
                    facebookButton.SetActive(true);
                }


            });
        }
        else
        {
            facebookButton.SetActive(true);
        }

        logoutButton.SetActive(!IZSingleton<Auth>.Instance.IsAnonymous);
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        pressedOnce = false;

        UpdatePage();
    }

    /// <summary>
    /// Battery saver runs at 30 fps and normal mode at 60 fps. The choice is kept in the
    /// BatterySave pref as 1 or 0.
    /// </summary>
    public void OnBatterySaverOn()
    {
        Application.targetFrameRate = 30;
        PlayerPrefs.SetInt("BatterySave", 1);
    }

    public void OnBatterySaverOff()
    {
        Application.targetFrameRate = 60;
        PlayerPrefs.SetInt("BatterySave", 0);
    }
    /// <summary>
    /// Returns the page to its signed-out look: Facebook button shown, logout hidden, share
    /// disabled, and the label set to conStr.
    /// </summary>
    void UserLogOut()
    {
        facebookButton.SetActive(true);
        logoutButton.SetActive(false);
        shareInceptorButton.GetComponent<Button>().interactable = false;
        resetOrConfigureInceptorLabel.text = conStr;
    }
    public void OnSignOutPressed()
    {
        // pressedOnce and isLoggingOut stay set until the YES sign-out callbacks or the No button
        // clear them.
        if (!pressedOnce)
        {
            pressedOnce = true;
            isLoggingOut = true;
            PopupComposer signOutPopup = new PopupComposer("SIGN OUT", "Are you sure", false, null, new Vector2(720, 640));
            signOutPopup.buttons = new System.Collections.Generic.List<PopUpButton>() { new PopUpButton("YES", () =>
            {
                // The popup is hidden before sign-out begins, so the error callback only clears
                // the flags and shows nothing.
                BatteryManager.setIsConnecting(false);
                IZSingleton<PopupManager>.Instance.HidePopup(signOutPopup);
                Debug.Log("[VIT] User is signing out!");
                IZSingleton<GlobalGameManager>.Instance.SignOut(() =>
                {
                    Debug.Log("[VIT] User is signed out!");
                    // After sign-out, the Inceptor permission pref is cleared and the device is
                    // forgotten before the page switches to SignUpPage.
                    PlayerPrefs.SetInt("CanUseInceptor", 0);
                    IZSingleton<InceptorManagerv2>.Instance.ForgetDevice();
                    UserLogOut();
                    pressedOnce = false;
                    ShowPage("SignUpPage");
                    isLoggingOut = false;
                },
           (string error) =>
           {
               pressedOnce = false;
               isLoggingOut = false;
           });

            }),
                new PopUpButton("No", () =>
               {
                   // No hides the popup by its title, while YES hides it through the composer
                   // object.
                   IZSingleton<PopupManager>.Instance.HidePopup("SIGN OUT");
                   pressedOnce = false;
                   isLoggingOut = false;
               })
                };
            IZSingleton<PopupManager>.Instance.ShowMessageBox(signOutPopup);
        }
    }

    public void OnFacebookConnectPressed()
    {
        if (!pressedOnce)
        {
            pressedOnce = true;
            // The success callback and the third callback both refresh the page, so the Facebook
            // button shows the new link state.
            IZSingleton<GlobalGameManager>.Instance.ConnectToFacebook(true, () =>
            {
                UpdatePage();

                pressedOnce = false;
            }, (string error) =>
            {
                pressedOnce = false;
            }, () =>
            {
                UpdatePage();
                pressedOnce = false;
            });
        }

    }

    public void OnBackButtonPressed()
    {
        // Back is ignored while a sign-out is in progress.
        if (isLoggingOut)
            return;
        ShowPage("MainMenu");
    }


    public void OnSoundOffToggle()
    {
        // The Sound pref holds 1 for on and 0 for off.
        PlayerPrefs.SetInt("Sound", 0);
        IZSingleton<SoundManager>.Instance.MuteSound();
    }

    public void OnSoundOnToggle()
    {
        PlayerPrefs.SetInt("Sound", 1);
        IZSingleton<SoundManager>.Instance.UnmuteSound();
    }

    public void OnSoundVolumeValueChanged()
    {
        PlayerPrefs.SetFloat("SFX", soundVolume.value);
        IZSingleton<SoundManager>.Instance.SetSFXVolume(soundVolume.value);
    }

    public void OnMusicVolumeValueChanged()
    {
        PlayerPrefs.SetFloat("BGM", musicVolume.value);
        IZSingleton<SoundManager>.Instance.SetMusicVolume(musicVolume.value);
    }
}
