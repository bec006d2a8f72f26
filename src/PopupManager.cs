using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[Prefab("PopupManager")]
public class PopupManager : IZSingleton<PopupManager>
{
    public GameObject messageBox;
    public GameObject ButtonPrefab;

    static Popup currentPopup;

    /// <summary>
    /// Popups waiting to be shown; index 0 is shown next.
    /// </summary>
    List<PopupComposer> popupStack;

    public List<GameObject> customPopups;

    Dictionary<string, GameObject> CustomPopups
    {
        // Rebuilt on every access; two popups with the same object name make ToDictionary throw.
        get { return customPopups.ToDictionary(x => (x.name), x => x); }
    }

    #region Methods

    /// <summary>
    /// Show the messageBox on screen with the passed text.
    /// If the MessageBox is not empty, the passed text ends on the stack and it 
    /// will be shown when the current one disappears.
    /// </summary>
    /// <param name="popupToShow"></param>
    public void ShowMessageBox(PopupComposer popupToShow)
    {
        // Blocks only a composer that is already queued; one that is on screen but not queued is
        // shown again.
        if (popupStack.Contains(popupToShow)) return;

        if (currentPopup != null && currentPopup.gameObject.activeInHierarchy)
        {
            // Queued when another popup is visible; it is shown once the visible one is hidden.
            // The entry stays in the queue until it is shown or removed.
            popupStack.Add(popupToShow);
            return;
        }

        Popup GOpopup = messageBox.GetComponent<Popup>();
        GOpopup.SetPopupAndShow(popupToShow);
        currentPopup = GOpopup;
    }

    /// <summary>
    /// Show the messageBox on screen with the passed text
    /// and provide 2 callback functions that will be assigned 
    /// to each button on the popup instead.
    /// 
    /// It will hide the actrivate buttons on the popup and create
    /// new buttons in place of the currents
    /// </summary>
    /// <param name="popupToShow"></param>
    /// <param name="first"></param>
    /// <param name="second"></param>
    public void ShowMessageBox2Buttons(PopupComposer popupToShow, UnityAction first, UnityAction second)
    {
        // Overwrites the first two button callbacks on the composer itself, so the composer needs
        // at least two buttons; the change also stays for later showings.
        if (popupStack.Contains(popupToShow)) return;

        popupToShow.buttons[0].OnPressed = first;
        popupToShow.buttons[1].OnPressed = second;

        if (currentPopup != null && currentPopup.gameObject.activeInHierarchy)
        {
            popupStack.Add(popupToShow);
            return;
        }

        Popup GOpopup = messageBox.GetComponent<Popup>();
        GOpopup.SetPopupAndShow(popupToShow);
        currentPopup = GOpopup;
    }


    public void HidePopupOnScreen()
    {
        if (currentPopup == null) return;

        currentPopup.HidePopup();

        // Removes the hidden content from the queue before the next one is picked, so a queued
        // copy of it is not shown again.
        popupStack.Remove(currentPopup.popupContent);

        currentPopup = null;

        if (popupStack.Count > 0)
        {
            PopupComposer nextPopup = popupStack[0];
            popupStack.RemoveAt(0);
            ShowMessageBox(nextPopup);
        }
    }

    /// <summary>
    /// shows the custom popup that has the same name as "PopupName"
    /// on the scene
    /// </summary>
    /// <param name="PopupName"></param>
    public void ShowCustomPopUp(string PopupName)
    {
        if (CustomPopups.ContainsKey(PopupName))
            CustomPopups[PopupName].SetActive(true);
    }

    public void HideCustomPopUp(string PopupName)
    {
        if (CustomPopups.ContainsKey(PopupName))
            CustomPopups[PopupName].SetActive(false);
    }

    /// <summary>
    /// Provide a PopupComposer to see if the popup is currently shown on screen
    /// or if it's in the queue to be shown, it will be removed.
    /// </summary>
    /// <param name="popupToHide"></param>
    public void HidePopup(PopupComposer popupToHide)
    {
        if (currentPopup != null && currentPopup.popupContent == popupToHide)
        {
            HidePopupOnScreen();
        }
        else
            RemoveFromStack(popupToHide);
    }

    /// <summary>
    /// Provide a PopupComposer title to see if the popup is currently shown on screen
    /// or if it's in the queue to be shown, it will be removed.
    /// </summary>
    /// <param name="popupToHide"></param>
    public void HidePopup(string popupToHide)
    {
        // Compares titles only; the popup on screen is hidden even if its composer is a different
        // one with the same title.
        if (currentPopup != null && currentPopup.popupContent.title == popupToHide)
        {
            HidePopupOnScreen();
        }
        else
            RemoveFromStack(popupToHide);
    }

    /// <summary>
    /// Removes the provided popup from the queue, if exist
    /// </summary>
    public void RemoveFromStack(PopupComposer popupToHide)
    {
        popupStack.Remove(popupToHide);
    }

    /// <summary>
    /// Removes all popups with the provided title from the queue, if any exist
    /// </summary>
    public void RemoveFromStack(string popupToHide)
    {
        // Copied to a list first so the stack is not changed while it is being enumerated.
        List<PopupComposer> popupToRemove = popupStack.Where(x => x.title == popupToHide).ToList();

        foreach (var popup in popupToRemove)
        {
            RemoveFromStack(popup);
        }
    }

    #endregion Methods

    // Use this for initialization
    void Start()
    {
        // Set up in Start, so calling the Show methods before Start throws on the null queue.
        popupStack = new List<PopupComposer>();
    }
}
