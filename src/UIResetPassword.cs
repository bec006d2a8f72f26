/*
 * Sends a password change only when both fields hold the same text; success does nothing further,
 * and errors are only logged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIResetPassword : Page
{
    public Text newPassword;
    public Text newPasswordConfirmation;
    
    public void OnResetPasswordPressed()
    {
        if (newPassword.text.Equals(newPasswordConfirmation.text))
        {
            Auth.Instance.ChangePassword(newPassword.text, () => { },error => { Debug.LogError(error); });
        }
    }
}
