/*
 * Username registration after sign-up. A name counts as valid after both lookups,
 * CheckUsernameAvailable and then CheckUsernameTacticalMap, find it free or owned by the current
 * user, or when Start pre-fills an existing name; isUsernameValid gates UserNameSubmit.
 * Registering reloads the player's data and, when that succeeds, starts the inceptor connection
 * and opens MainMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUsernameRegistrationPage : Page
{
    [SerializeField]
    private InputField UsernameInput;
    [SerializeField]
    private Text MessageField;
    private bool isUsernameValid;


    void Start()
    {

        // A non-empty stored name is taken as valid without running the availability checks.
        GlobalGameManager.Instance.GetCurrentUserName((success, res) =>
        {
            if (success && !string.IsNullOrEmpty(res))
            {
                UsernameInput.text = res;
                isUsernameValid = true;
            }
        });
    }

    /// <summary>
    /// Shows the red not-available message and leaves the input and isUsernameValid untouched.
    /// </summary>
    public void ClearField()
    {
        MessageField.color = new Color(1f, .5f, .5f, 1f);
        MessageField.text = "Username not available";
    }

    public void UsernameCheck()
    {
        // Cleared before the asynchronous checks, so a submit while they run is refused.
        isUsernameValid = false;
        GlobalGameManager.Instance.CheckUsernameAvailable(UsernameInput.text, (readSuccess, res) =>
        {
            // && binds tighter than ||, so the name passes when the read succeeded with an empty
            // result, or whenever the result equals the current user's id, even if readSuccess is
            // false.
            if (readSuccess && string.IsNullOrEmpty(res) || res == Auth.Instance.UserId)
            {
                GlobalGameManager.Instance.CheckUsernameTacticalMap(UsernameInput.text,
                    (readSuccesst, rest) =>
                    {
                        if (readSuccesst && string.IsNullOrEmpty(rest) || rest == Auth.Instance.UserId)
                        {
                            isUsernameValid = true;
                            MessageField.color = new Color(.5f, 1f, .5f, 1f);
                            MessageField.text = "Username available";
                        }
                        else if (readSuccesst)
                        {
                            MessageField.color = new Color(1f, .5f, .5f, 1f);
                            MessageField.text = "Username already taken";
                            isUsernameValid = false;
                        }
                        else
                        {
                            // A failed read shows "invalid" without setting a colour, so the text
                            // keeps whatever colour it had before.
                            MessageField.text = "Username invalid";
                            isUsernameValid = false;
                        }
                    });
            }
            else if (readSuccess)
            {
                MessageField.color = new Color(1f, .5f, .5f, 1f);
                MessageField.text = "Username already taken";
                isUsernameValid = false;
            }
            else
            {
                MessageField.text = "Username invalid";
                isUsernameValid = false;
            }
        });
    }

    /// <summary>
    /// A rejected name leaves the page as it is. After registration, the player data is reloaded
    /// before the inceptor connection and MainMenu. A failure at either step clears
    /// isUsernameValid, so the name must be checked again before another submit.
    /// </summary>
    public void UserNameSubmit()
    {
        if (!isUsernameValid)
        {
            MessageField.color = new Color(1f, .5f, .5f, 1f);
            MessageField.text = "Username not available or invalid";
            return;
        }

        GlobalGameManager.Instance.RegisterUsername(UsernameInput.text, () =>
        {
            MessageField.color = new Color(.5f, 1f, .5f, 1f);
            MessageField.text = "Success";
            Player.Instance.LoadData(() =>
            {
                InceptorConfigManager.Instance.StartBleAndConnectToInceptor();
                ShowPage("MainMenu");
            },(failure) =>
            {
                Debug.Log("[app] error on reload data " + failure);
                isUsernameValid = false;
                MessageField.color = new Color(1f, .5f, .5f, 1f);
                MessageField.text = "Something went wrong!";
                Debug.Log(failure);
            });  
        }, (failure) =>
        {
            isUsernameValid = false;
            MessageField.color = new Color(1f, .5f, .5f, 1f);
            MessageField.text = "Something went wrong!";
            Debug.Log(failure);
        });
    }
}
