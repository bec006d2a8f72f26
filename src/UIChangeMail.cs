using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
public class UIChangeMail : Page
{
    static private Action PasswordUpdateSuccess;
    static private Action<string> PasswordUpdateFail;

    public Text newPassword;
    public Text newPasswordConfirmation;

    public void OnChangeMailPressed()
    {
        // Passes the first field's text as the new e-mail; the confirmation field is never checked.
        // A refused change is shown in a popup.
        IZSingleton<Auth>.Instance.ChangeEmail(newPassword.text, () => {
            //success
        }, (error) => {
            PopupManager.Instance.ShowMessageBox(new PopupComposer("Warning", error, true, null, new Vector2(720, 640)));
        });
    }

}
