/*
 * Requests a reset email for the entered address and returns to the login page on success;
 * failures are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResetPasswordProcedure : Page
{
    public Text email;
    public void OnSendResetLinkPressed()
    {
        Auth.Instance.ForgotPasswordMail(email.text, () =>
        {
            ShowPage("LoginPage");
        }, error => { });
    }
    public void OnBackButtonPressed()
    {
        ShowPage("LoginPage");
    }
}
