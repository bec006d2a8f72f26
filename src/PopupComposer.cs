/*
 * Describes one popup as a ScriptableObject asset: title, text, a close-button flag, an optional
 * size and a list of PopUpButton entries. Each entry pairs a label with the UnityAction that Popup
 * wires to a generated button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class PopUpButton
{
    public GameObject ButtonPrefab;
    public string text;
    public UnityEngine.Events.UnityAction OnPressed;

    /// <summary>
    /// Stores only the action and leaves text unset.
    /// </summary>
    public PopUpButton(UnityAction onClick)
    {
        if (OnPressed == null)
        {
            OnPressed = onClick;
        }
    }

    public PopUpButton(string t, UnityAction act)
    {
        text = t;
        OnPressed = act;
    }

}
public static class PopupEventHandler
{
    public static void Test()
    {

    }
}

[CreateAssetMenu(fileName = "New Popup", menuName = "Popup", order = 1)]
public class PopupComposer : ScriptableObject
{
    public string title;
    public string text;
    public bool hasQuitButton;
    /// <summary>
    /// May be null, in which case Popup adds no generated buttons.
    /// </summary>
    public List<PopUpButton> buttons;
    /// <summary>
    /// (0,0) leaves Popup's box at its current size.
    /// </summary>
    public Vector2 size;

    public PopupComposer(string title, string text, bool hasQuitButton, List<PopUpButton> buttons)
    {
        this.title = title;
        this.text = text;
        this.hasQuitButton = hasQuitButton;
        this.buttons = buttons;
    }

    public PopupComposer(string title, string text, bool hasQuitButton, List<PopUpButton> buttons, Vector2 size)
    {
        this.title = title;
        this.text = text;
        this.hasQuitButton = hasQuitButton;
        this.buttons = buttons;
        this.size = size;

    }

}
