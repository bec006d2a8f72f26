/*
 * Checks PopupManager: a message box built from a PopupComposer shows its title, text and buttons,
 * and a button runs its action. Custom popups are shown and hidden by name. A message box shown
 * while another is up waits in a queue, and showing it again while it is queued is ignored.
 * Presence is read from Session's tree dump or from GameObject.Find, which only finds active
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PopupTests
{
    const string MessageBox = "PopupManager/messageBox";

    [Fact]
    public void MessageBoxShowsItsContentAndAButtonRunsItsAction()
    {
        Session.StartInMain();
        bool pressed = false;
        // Declared before it is assigned so the button's lambda can capture it and hide its own
        // popup.
        PopupComposer popup = null;
        // With false as the third argument, the tree has no close button prefab.
        popup = new PopupComposer("BLUETOOTH ISSUE", "Turn Bluetooth on", false, new List<PopUpButton>
        {
            new PopUpButton("IGNORE", () => { pressed = true; PopupManager.Instance.HidePopup(popup); })
        });

        PopupManager.Instance.ShowMessageBox(popup);
        string tree = Session.Run("tree");

        Assert.Contains("title [Text \"BLUETOOTH ISSUE\"]", tree);
        Assert.Contains("text [Text \"Turn Bluetooth on\"]", tree);
        Assert.Contains("ButtonPrefab(Clone) [Button, Text \"IGNORE\"]", tree);
        Assert.DoesNotContain("closeButtonPrefab", tree);

        Session.Run("call " + MessageBox + "/buttonContainer/ButtonPrefab(Clone) Button.onClick.Invoke");
        Assert.True(pressed);
        // The action hid the popup, so Find no longer locates the message box.
        Assert.Null(GameObject.Find(MessageBox));
    }

    [Fact]
    public void CustomPopupsShowAndHideByName()
    {
        Session.StartInMain();

        Session.Run("call PopupManager PopupManager.ShowCustomPopUp DisclaimerLocation");
        Assert.NotNull(GameObject.Find("PopupManager/DisclaimerLocation"));
        Assert.Null(GameObject.Find("PopupManager/DisclaimerReckless"));

        Session.Run("call PopupManager PopupManager.HideCustomPopUp DisclaimerLocation");
        Assert.Null(GameObject.Find("PopupManager/DisclaimerLocation"));
    }

    [Fact]
    public void ShowingAQueuedPopupIsIgnoredUntilItLeavesTheQueue()
    {
        Session.StartInMain();
        PopupComposer first = new PopupComposer("FIRST", "", true, null);
        PopupComposer second = new PopupComposer("SECOND", "", true, null);
        PopupManager.Instance.ShowMessageBox(first);
        // The second box is queued behind the first, so the first is the one shown.
        PopupManager.Instance.ShowMessageBox(second);
        Assert.Contains("title [Text \"FIRST\"]", Session.Run("tree"));

        // Both popups are already shown or queued, so these calls change nothing.
        PopupManager.Instance.ShowMessageBox(first);
        PopupManager.Instance.ShowMessageBox(second);
        Assert.Contains("title [Text \"FIRST\"]", Session.Run("tree"));

        // Hiding SECOND by its title removes it from the queue, so it can be queued again. Once
        // FIRST is hidden, SECOND is shown.
        PopupManager.Instance.HidePopup("SECOND");
        PopupManager.Instance.ShowMessageBox(second);
        PopupManager.Instance.HidePopup("FIRST");
        Assert.Contains("title [Text \"SECOND\"]", Session.Run("tree"));
    }
}
