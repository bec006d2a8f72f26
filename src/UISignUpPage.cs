/*
 * Email and Facebook sign-up screen. Both routes are blocked with a warning popup until the terms
 * toggle has set canGo. isPressedOnce keeps a second tap from starting another request until a
 * callback or the popup path clears it. A successful sign-up connects the inceptor and moves to
 * the username page, and the status text shows progress and errors in the parsed colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISignUpPage : Page
{

    [SerializeField]
    InputField emailInput;
    [SerializeField]
    InputField passwordInput;
    [SerializeField]
    private Toggle coppa;
    public Text errorText;
    bool isPressedOnce = false;
    /// <summary>
    /// Mirrors the terms toggle. It is set only by CheckValuePressed, starts false and is not reset
    /// by OnEnable, so an accepted toggle carries over when the page is shown again.
    /// </summary>
    private bool canGo;

    public Color errorColor;
    public Color successColor;
    public string errorColorHex = "#FF4545FF";
    public string successColorHex = "#8BFF87FF";

    public void CheckValuePressed()
    {
        canGo = coppa.isOn;
    }

    /// <summary>
    /// out parameters are always assigned, so these calls overwrite errorColor and successColor
    /// from the hex strings; after Start, the hex fields decide the colours.
    /// </summary>
    public void Start()
    {
        ColorUtility.TryParseHtmlString(errorColorHex, out errorColor);
        ColorUtility.TryParseHtmlString(successColorHex, out successColor);
    }

    /// <summary>
    /// Each showing starts with empty fields and status text and an unlocked tap guard.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        errorText.text = string.Empty;
        emailInput.text = string.Empty;
        passwordInput.text = string.Empty;
        isPressedOnce = false;

    }

    public void OnSignUpButtonPressed()
    {
        if (!isPressedOnce)
        {
            isPressedOnce = true;
            // The guard is released right away on this path so the player can tap again after
            // accepting the terms.
            if (!canGo)
            {
                Debug.Log("[app] accept terms of use!");
                PopupComposer terms = new PopupComposer("Warning", "To proceed you need to approve our terms of service.", true, null,
                    new Vector2(720,800));
                PopupManager.Instance.ShowMessageBox(terms);
                isPressedOnce = false;
                return;
            }
            errorText.text = "Signing Up";
            errorText.color = Color.white;
            Debug.Log("[app] signin");
            // On success, the verification mail is sent without waiting for its result and the
            // page moves to UsernamePage; only then is the guard released and the inceptor
            // connection started. On failure, the error text from the sign-up call is shown.
            GlobalGameManager.Instance.SignUpWithEmailAndPassword(emailInput.text, passwordInput.text, () =>
            {
                Auth.Instance.SendVerificationMail(
                    () => {           Debug.Log("[app] mail verification sent"); }, 
                    s => {              Debug.Log("[app] send mail verification error");});
                Debug.Log("[app] signin success");
                errorText.text = "Signing up successful";
                errorText.color = successColor;
                ShowPage("UsernamePage");
                isPressedOnce = false;
                InceptorConfigManager.Instance.Connect();
            }, error =>
            {
                Debug.Log("[app] signin fail");
                errorText.text = error;
                errorText.color = errorColor;
                isPressedOnce = false;
            });
        }
    }
    public void OnFacebookLoginButtonPressed()
    {
        if (!isPressedOnce)
        {
            isPressedOnce = true;
            if (!canGo)
            {
                PopupComposer terms = new PopupComposer("Warning", "To proceed you need to approve our terms of service.", true, null,
                    new Vector2(720,640));
                PopupManager.Instance.ShowMessageBox(terms);
                isPressedOnce = false;
                return;
            }
            errorText.text = "Connecting to facebook";
            errorText.color = Color.white;
            // Takes three callbacks. The first mirrors email sign-up and goes to UsernamePage, the
            // second shows the error, and the third connects the inceptor and goes straight to
            // MainMenu, skipping username registration.
            GlobalGameManager.Instance.ConnectToFacebook(true,
                () =>
                {
                    errorText.text = "Facebook sign up successful";
                    errorText.color = successColor;
                    ShowPage("UsernamePage");
                    isPressedOnce = false;
                    InceptorConfigManager.Instance.Connect();

                },
                (error) =>
                {
                    errorText.text = error;
                    errorText.color = errorColor;
                    isPressedOnce = false;
                }, () =>
                {
                    InceptorConfigManager.Instance.Connect();
                    ShowPage("MainMenu");
                    isPressedOnce = false;
                });
        }

    }
    public void OnLoginPressed()
    {
        ShowPage("LoginPage");
    }

    public void OnTermPressed()
    {
        Application.OpenURL("https://www.game.example/termsofuse.html");
    }


    public void OnBackButtonPressed()
    {
        ShowPage("MainMenu");
    }
}
