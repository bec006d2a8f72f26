/*
 * Backs a profile edit form. The current nickname and e-mail are loaded on Start and OnEnable, and
 * the hideable objects are hidden for accounts with a facebook.com provider. UsernameCheck marks a
 * new nickname valid only if two lookups both find it free. OnSaveButtonPressed starts up to three
 * asynchronous updates, each of which sets its own completion flag. A coroutine polls those flags
 * every frame and calls OnNoError only when all three are done and none failed.
 */
using static DataEntities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ProfileUpdateManager : MonoBehaviour
{

    /// <summary>
    /// Hidden when the signed-in user has a facebook.com provider, and shown otherwise.
    /// </summary>
    public GameObject[] toHide;
    public InputField nicknameInput;
    public Text nickNameError;

    public InputField emailInput;
    public Text emailError;

    public InputField passwordInput;
    public Text passwordError;

    /// <summary>
    /// Set by the OnXChanged handlers from the form; OnEnable resets the nickname and e-mail flags
    /// but not the password flag.
    /// </summary>
    public bool nicknameChanged;
    public bool emailChanged;
    public bool passwordChanged;

    /// <summary>
    /// Cleared at the start of UsernameCheck and set again only when both lookups find the name
    /// free, so a save made while a check is pending counts as an error.
    /// </summary>
    bool isUsernameValid = true;

    /// <summary>
    /// Completion flags for the three save steps, read by AwaitForAllTask; a step that is skipped
    /// or fails also sets its flag.
    /// </summary>
    bool taskNick;
    bool taskEmail;
    bool taskPassword;

    /// <summary>
    /// Set by any refused or failed step, and decides whether OnNoError runs.
    /// </summary>
    bool errorsomething = false;
    // Use this for initialization
    void Start()
    {
        try
        {
            IZSingleton<GlobalGameManager>.Instance.GetCurrentUserName((success, res) =>
            {
                // Fields are filled only when the lookup succeeds with a non-empty name.
                if (success && !string.IsNullOrEmpty(res))
                { Debug.Log("retrieving from Start");
                    nicknameInput.text = res;
                    emailInput.text = Auth.Instance.Mail;
                    isUsernameValid = true;
                    nicknameChanged = false;
                }
            });
        }catch (Exception e)
        {

        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnEnable()
    {
        // Unity calls OnEnable before Start on first activation, so the name is fetched twice at
        // that point.
        Debug.Log("onEnable called");
        try
        {
            IZSingleton<GlobalGameManager>.Instance.GetCurrentUserName((success, res) =>
            {
                if (success && !string.IsNullOrEmpty(res))
                {
                    Debug.Log("retrieving from OnEnable");
                    nicknameInput.text = res;
                    emailInput.text = Auth.Instance.Mail;
                }
            });
            emailChanged = false;
            nicknameChanged = false;
            isUsernameValid = true;
            var isSocial = false;
            // With no signed-in user, or an empty toHide, the visibility of the objects is left
            // unchanged.
            if (Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser != null)
            {
                if(toHide != null)
                if(toHide.Length > 0)
                {
                    foreach (Firebase.Auth.IUserInfo userInfo in Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser.ProviderData)
                    {
                        if (userInfo.ProviderId.Equals("facebook.com"))
                        {
                            isSocial = true;
                            break;
                        }
                    }

                    foreach (GameObject item in toHide)
                    {
                        item.SetActive(!isSocial);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("-> " + e.Message);

        }

    }

    public void UsernameCheck()
    {
        isUsernameValid = false;
        IZSingleton<GlobalGameManager>.Instance.CheckUsernameAvailable(nicknameInput.text, (readSuccess, res) =>
        {
            // && binds before ||, so the name counts as free when the read succeeded with no
            // owner, or when the owner is the current user, even if the read failed. Example: res
            // equal to UserId passes whatever readSuccess is.
            if (readSuccess && string.IsNullOrEmpty(res) || res == IZSingleton<Auth>.Instance.UserId)
            {
                // The same rule is applied to a second lookup; only passing both marks the name
                // valid and shows the green message.
                IZSingleton<GlobalGameManager>.Instance.CheckUsernameTacticalMap(nicknameInput.text, (readSuccesst, rest) =>
                {
                    if (readSuccesst && string.IsNullOrEmpty(rest) || rest == IZSingleton<Auth>.Instance.UserId)
                    {
                        isUsernameValid = true;
                        nickNameError.color = new Color(0.5f, 1, 0.5f, 1);
                        nickNameError.text = "Username available";
                    }
                    else if (readSuccesst)
                    {
                        nickNameError.color = new Color(1, 0.5f, 0.5f, 1);
                        nickNameError.text = "Username already taken";
                        isUsernameValid = false;
                    }
                    else
                    {
                        nickNameError.text = "Username invalid";
                        isUsernameValid = false;
                    }
                });
            }
            else if (readSuccess)
            {
                nickNameError.color = new Color(1, 0.5f, 0.5f, 1);
                nickNameError.text = "Username already taken";
                isUsernameValid = false;
            }
            else
            {
                nickNameError.text = "Username invalid";
                isUsernameValid = false;
            }
        });
    }

    public void OnSaveButtonPressed(Action OnNoError)
    {
        // All flags are reset first, so each press tracks only its own three steps.
        passwordError.text = string.Empty;
        emailError.text = string.Empty;
        errorsomething = false;
        taskNick = false;
        taskPassword = false;
        taskEmail = false;
        if (nicknameChanged && !errorsomething)
        {
            // A name not confirmed available counts as an error; an empty nickname starts no save
            // and is marked done at once.
            if (!isUsernameValid)
            {
                errorsomething = true;
                taskNick = true;
            }
            else if (!string.IsNullOrEmpty(nicknameInput.text))
            {
                Auth.Instance.UpdateDisplayName(nicknameInput.text.ToString(),
                () =>
                {
                    taskNick = true;
                    Debug.Log("nick commit success");
                    // Player data is refreshed only after the new display name is committed.
                    IZSingleton<GlobalGameManager>.Instance.UpdateCurrentPlayerData();
                }, error =>
                {
                    nickNameError.text = error;
                    errorsomething = true;
                    taskNick = true;
                    Debug.Log(error);
                });
            }
            else
            {
                taskNick = true;
            }
        }
        else
        {
            taskNick = true;
        }

        if (emailChanged)
        {
            // Same rule as the nickname: an empty e-mail starts no save and is marked done at once.
            if (!string.IsNullOrEmpty(emailInput.text.ToString()))
            {
                Auth.Instance.ChangeEmail(emailInput.text.ToString(),
                () =>
                {
                    taskEmail = true;
                    Debug.Log("email commit success");
                },
                error =>
                {
                    emailError.text = error;
                    errorsomething = true;
                    taskEmail = true;
                    Debug.Log(error);
                });
            }
            else
            {
                taskEmail = true;
            }
        }
        else
        {
            taskEmail = true;
        }

        if (passwordChanged)
        {
            // An empty password also starts no save and is marked done at once.
            if (!string.IsNullOrEmpty(passwordInput.text.ToString()))
            {
                Auth.Instance.ChangePassword(passwordInput.text.ToString(),
                () =>
                {
                    taskPassword = true;
                    Debug.Log("password commit success");
                },
                error =>
                {
                    passwordError.text = error;
                    errorsomething = true;
                    taskPassword = true;
                    Debug.Log(error);
                });
            }
            else
            {
                taskPassword = true;
            }
        }
        else
        {
            taskPassword = true;
        }

        // On error nothing more happens here; the messages set by the failed steps stay on screen.
        StartCoroutine(AwaitForAllTask(() =>
       {
           if (errorsomething)
           {
           }
           else
           {
               OnNoError();
           }
       }));

    }

    /// <summary>
    /// Polls once per frame; if an update callback never fires, its flag stays false and
    /// OnTasksComplete is never called.
    /// </summary>
    IEnumerator AwaitForAllTask(Action OnTasksComplete)
    {
        while (!taskNick || !taskEmail || !taskPassword)
        {
            yield return null;
        }

        OnTasksComplete();
    }

    public void OnNickChanged()
    {
        nicknameChanged = true;
    }

    public void OnEmailChanged()
    {
        emailChanged = true;
    }

    public void OnPasswordChanged()
    {
        passwordChanged = true;
    }

}
