/*
 * Sign-in page for email and Facebook. A press shows a waiting message and passes the request to
 * GlobalGameManager. On success it connects InceptorConfigManager and opens MainMenu; on failure
 * it shows the returned error in errorColor.
 */
using Firebase.Auth;
using UnityEngine;
using UnityEngine.UI;

public class UILoginPage : Page
{
    [SerializeField] private InputField emailInput;
    [SerializeField] private InputField passwordInput;

	public Text errorText;

    /// <summary>
    /// Set while an email sign-in is pending, which blocks repeat presses. It is cleared in every
    /// callback and in OnEnable.
    /// </summary>
    bool isPressedOnce;

	public Color errorColor;
	public Color successColor;
	public string errorColorHex = "#FF4545FF";
	public string successColorHex = "#8BFF87FF";
	// Use this for initialization
	public void Start () 
	{
		
		// The hex strings are parsed in Start into the colours that the callbacks use.
		ColorUtility.TryParseHtmlString (errorColorHex, out errorColor);
		ColorUtility.TryParseHtmlString (successColorHex, out successColor);

	}
	
	public void OnLoginButtonPressed()
	{
        if (!isPressedOnce)
        {
            isPressedOnce = true;
            errorText.text = "Signing in please wait";
            errorText.color = Color.white;


            // Credentials are passed exactly as typed, and the waiting text stays until a callback
            // replaces it.
            IZSingleton<GlobalGameManager>.Instance.SignInWithEmailAndPassword(emailInput.text, passwordInput.text, () =>
            {
                errorText.text = "Sign in successfull";
                errorText.color = successColor;
                errorText.text = "Sign in successfull";
                errorText.color = successColor;

                IZSingleton<InceptorConfigManager>.Instance.Connect();

                ShowPage("MainMenu");
                isPressedOnce = false;
            },
            (string error) =>
            {
                errorText.text = error;
                errorText.color = errorColor;

                isPressedOnce = false;
            });
        }
	}



    public void OnFacebookLoginButtonPressed()
    {
        isPressedOnce = true;
        errorText.text = "Facebook signing in";
        errorText.color = Color.white;


        // Takes three callbacks: success, error, and a third that here does the same as success.
        IZSingleton<GlobalGameManager>.Instance.ConnectToFacebook(true, () => //When everything is done  "success" transition to Main Menu
        {

            errorText.text = "Facebook Sign In successful";
            errorText.color = successColor;

            IZSingleton<InceptorConfigManager>.Instance.Connect();

            ShowPage("MainMenu");

            isPressedOnce = false;
        }, (string error) =>
        {
            errorText.text = error;
            errorText.color = errorColor;
            isPressedOnce = false;



        },
        () =>
        {

            errorText.text = "Facebook Sign In successful";
            errorText.color = successColor;

            IZSingleton<InceptorConfigManager>.Instance.Connect();

            ShowPage("MainMenu");

            isPressedOnce = false;
        });

    }

    public void OnSignUpPressed()
    {
        ShowPage("TacticalUserWarning");
    }

    public void OnForgotPasswordPressed()
	{
		ShowPage("ResetPasswordRequestPage");
	}

	public void OnBackButtonPressed()
	{
		ShowPage("MainMenu");
	}

	/// <summary>
	/// Each time the page is shown, the message and both input fields are cleared and the button is
	/// re-enabled.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
        isPressedOnce = false;
        errorText.text = string.Empty;
		emailInput.text = string.Empty;
		passwordInput.text = string.Empty;
	}
}
