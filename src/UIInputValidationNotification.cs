/*
 * Shows an input field's validation state by tinting its UISprite and setting a separate label's
 * text. Callers pass a status and a message, and the sprite and input are fetched lazily from the
 * same object.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite), typeof(UIInput))]
public class UIInputValidationNotification : MonoBehaviour {
    UIInput m_UIInput;
    public UIInput uiInput { get { return m_UIInput ?? (m_UIInput = GetComponent<UIInput>()); } }
    UISprite m_Sprite;
    public UISprite sprite { get { return m_Sprite ?? (m_Sprite = GetComponent<UISprite>()); } }

    /// <summary>
    /// Must be assigned, since every status writes its text.
    /// </summary>
    public UILabel notificationLabel;

    public Color neutralInputColor;
    public Color validInputColor;
    public Color invalidInputColor;

    //Public methods

    public void SetValidationStatus(InputValidationStatus status,string message) {
        // Neutral clears the label and ignores the message, Valid and Invalid show it, and any
        // other value is treated like Invalid.
        switch (status)
        {
            case InputValidationStatus.Neutral:
                sprite.color = neutralInputColor;
                notificationLabel.text = string.Empty;
                break;
            case InputValidationStatus.Valid:
                sprite.color = validInputColor;
                notificationLabel.text = message;
                break;
            case InputValidationStatus.Invalid:
                sprite.color = invalidInputColor;
                notificationLabel.text = message;
                break;
            default:
                sprite.color = invalidInputColor;
                notificationLabel.text = message;
                break;
        }
    }

    public enum InputValidationStatus {
        Neutral,
        Valid,
        Invalid
    }
}
