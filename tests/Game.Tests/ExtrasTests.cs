/*
 * Covers the smaller parts of the app in one class per area: the link buttons, credits scrolling,
 * the record button, invites, the notification bar, the older page and popup systems, a recycling
 * list scene and the frame-rate watchdog. Each test starts a session through Session, drives it
 * with scripted commands or direct calls, and then reads either the returned log or fields of
 * components found by their scene paths. Later timing asserts depend on the waits that follow each
 * call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExtrasTests
{
    [Fact]
    public void SocialForumDiscordAndTermsButtonsOpenTheirPages()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        // The three buttons are pressed in one run, so a single log must hold all three OpenURL
        // lines.
        string log = Session.Run("call UIRoot/MainMenu/ProfileBar ProfileBar.OnSettingsPressed", "wait 1",
            "call UIRoot/OptionPage/FollowLinker FollowLinker.OnInstagramPressed",
            "call UIRoot/OptionPage/DiscordButton UrlLinkOpener.OnClickOpenURL", "call UIRoot/OptionPage/TermsButton UrlLinkOpener.OnClickOpenURL");

        Assert.Contains("Application.OpenURL https://www.instagram.com/examplegame/", log);
        Assert.Contains("Application.OpenURL https://discord.gg/example", log);
        Assert.Contains("Application.OpenURL https://www.game.example/termsofuse.html", log);
    }

    [Fact]
    public void CreditsScrollFromTheTopWhenShownAndStopOnTap()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        Session.Run("call PageManager PageManager.ShowPage CreditsPage", "wait 0.3");
        // A normalized vertical position of 1 is the top of a ScrollRect, so after 0.3 seconds a
        // value between 0.5 and 0.95 means the scroll started at the top and is moving down.
        ScrollRect scroll = GameObject.Find("UIRoot/CreditsPage").GetComponent<CreditsManager>().scroll;
        float shown = scroll.verticalNormalizedPosition;
        Assert.InRange(shown, 0.5f, 0.95f);

        // Once stopped, the position must not change over the next half second.
        Session.Run("call UIRoot/CreditsPage CreditsManager.StopScrollRoutine");
        float stopped = scroll.verticalNormalizedPosition;
        Session.Run("wait 0.5");
        Assert.Equal(stopped, scroll.verticalNormalizedPosition);
    }

    [Fact]
    public void RecordButtonRemovesItselfWithoutCaptureElseRecordsThroughTheOverlay()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        // Without the --capture option the record button removes itself from the menu.
        Assert.False(Session.Shown("UIRoot/MainMenu/RecordButton"));

        // Signed up again with --capture; the "capture record" and "capture stop" commands drive
        // the recorder, and the button's image shows only while it records.
        Session.SignedUp("ann@x.io", "secret12", "ann", "--capture");
        Session.Run("call UIRoot/MainMenu/RecordButton RecordButton.OnRecPressed", "capture record", "wait 1");
        Assert.True(RecorderHandler.recording());
        Assert.True(Session.Shown("UIRoot/MainMenu/RecordButton/img"));

        Session.Run("capture stop", "wait 1");
        Assert.False(RecorderHandler.recording());
        Assert.False(Session.Shown("UIRoot/MainMenu/RecordButton/img"));
    }

    [Fact]
    public void InviteSharesTheConfiguredHtmlTextAndDeepLink()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        // The invite texts are seeded before a restart so the app loads them at startup.
        Session.Run("db config/invites {\"titleText\":\"Join me\",\"htmlText\":\"<b>Play</b> now\",\"deepLinkUrl\":\"https://invite.test/ann\"}");
        Session.Restart();

        string log = Session.Run("wait 25", "call UIRoot/MainMenu/NearbyTabButton Button.onClick.Invoke",
            "call UIRoot/MainMenu/NearbyTab/InviteButton InvitesManager.SendInvite");

        // The share log must carry the configured subject, HTML body and deep link, and an
        // analytics event for the share must follow.
        Assert.Contains("NativeShare.Share subject \"Join me\" body \"<b>Play</b> now\" url https://invite.test/ann", log);
        Assert.Contains("Analytics event sharing_action {nativeshare: share", log);
    }

    [Fact]
    public void NotificationSlidesInForItsDurationThenOut()
    {
        Session.StartInMain();
        UIVXNotificationHandler bar = IZSingleton<UIVXNotificationHandler>.Instance;
        // The bar starts at its hide position.
        Assert.Equal(bar.HidePosition.localPosition, bar.parent.localPosition);

        // With a 2-second duration, the bar is in place with fully opaque text at 1.5 seconds, and
        // by 3.5 seconds it is back at the hide position with transparent text.
        Session.Call(() => bar.ShowNotification("gps", "GPS signal lost", IconNotification.None, 2f));
        Session.Run("wait 1.5");
        Assert.Equal(bar.ShowPosition.localPosition, bar.parent.localPosition);
        Assert.Equal("GPS signal lost", bar.uiText.text);
        Assert.Equal(1f, bar.uiText.color.a);

        Session.Run("wait 2");
        Assert.Equal(bar.HidePosition.localPosition, bar.parent.localPosition);
        Assert.Equal(0f, bar.uiText.color.a);

        // A duration of -1 is used with the "ble" key, and the bar is sent back by
        // HideNotification with that same key.
        Session.Call(() => bar.ShowNotification("ble", "Connecting", IconNotification.None, -1));
        Session.Run("wait 1.5");
        Session.Call(() => bar.HideNotification("ble"));
        Session.Run("wait 1.5");
        Assert.Equal(bar.HidePosition.localPosition, bar.parent.localPosition);
    }
}
/// <summary>
/// Checks the older page system: a page appears when its show flag is set in GameUIManager.pages,
/// moves forward and back with a transition of about two seconds, and opens a target page across a
/// scene load.
/// </summary>
public class OldPageTests
{
    [Fact]
    public void OlderPagesNavigateForwardBackAndAcrossASceneLoad()
    {
        Session.StartInMain();
        Assert.False(Session.Shown("UIRoot/ScanQRCodeSuccessPage"));
        // Setting the flag alone is enough; the page appears within 1.2 seconds.
        Session.Call(() => GameUIManager.pages["ScanQRCodeSuccessPage"].show = true);
        Session.Run("wait 1.2");
        Assert.True(Session.Shown("UIRoot/ScanQRCodeSuccessPage"));

        Session.Run("call UIRoot/ScanQRCodeSuccessPage UIScanQRCodeSuccessPage.ShowPage OutdoorInfoPage", "wait 2.5");
        Assert.False(Session.Shown("UIRoot/ScanQRCodeSuccessPage"));
        Assert.True(Session.Shown("UIRoot/OutdoorInfoPage"));

        Session.Run("call UIRoot/OutdoorInfoPage UIOutdoorInfoPage.OnBackButtonPressed", "wait 2.5");
        Assert.True(Session.Shown("UIRoot/ScanQRCodeSuccessPage"));
        Assert.False(Session.Shown("UIRoot/OutdoorInfoPage"));

        UIPage page = GameObject.Find("UIRoot/ScanQRCodeSuccessPage").GetComponent<UIPage>();
        // Reflection reaches the non-public ShowPage that takes a page name and a scene name;
        // after the load the target page shows and temporaryTargetPageName is reset to empty.
        Session.Call(() => typeof(UIPage).GetMethod("ShowPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(page, new object[] { "OutdoorInfoPage", Global.FPSMainSceneName }));
        Session.Run("wait 4");
        Assert.True(Session.Shown("UIRoot/OutdoorInfoPage"));
        Assert.Equal(string.Empty, GameUIManager.temporaryTargetPageName);
    }
}

public class OldPopupTests
{
    /// <summary>
    /// Scene path under which both popup handlers place their popups by id.
    /// </summary>
    const string Panel = "UIRoot/PopupPanel/";

    [Fact]
    public void NguiPopupsShowTheirTextAndButtonsAndGoOnceFadedOut()
    {
        Session.StartInMain();
        UIPopupHandler popups = Object.FindObjectOfType<UIPopupHandler>();
        bool yes = false;
        // The number after the prefab name ends up as the popup panel's depth, 2 here; both popups
        // stay shown at the same time.
        Session.Call(() => popups.Show("ask", "TextAndButtonsPopup", 2, "Pair the blaster?", "YES", (System.Action)(() => yes = true), "NO", (System.Action)(() => { }), true));
        Session.Call(() => popups.Show("note", "TextPopup", 1, "Saved"));
        Assert.Equal("Pair the blaster?", GameObject.Find(Panel + "ask/label").GetComponent<UILabel>().text);
        Assert.True(Session.Shown(Panel + "ask/buttonSecond"));
        Assert.Equal(2, GameObject.Find(Panel + "ask").GetComponent<UIPanel>().depth);
        Assert.Equal("Saved", GameObject.Find(Panel + "note/label").GetComponent<UILabel>().text);

        // The first button runs the action given with YES.
        Session.Run("call " + Panel + "ask/buttonFirst UIButton.OnClick");
        Assert.True(yes);

        // Hide leaves the popup up while it fades, and after 1.5 seconds it is gone while the
        // other popup stays.
        Session.Call(() => popups.Hide("ask"));
        Assert.True(Session.Shown(Panel + "ask"));
        Session.Run("wait 1.5");
        Assert.False(Session.Shown(Panel + "ask"));
        Assert.True(Session.Shown(Panel + "note"));
    }

    [Fact]
    public void VxPopupsShowOneAtATimeAndTheNextWhenOneIsHidden()
    {
        Session.StartInMain();
        VXPopupHandler popups = Object.FindObjectOfType<VXPopupHandler>();
        // An unknown prefab name is only logged.
        string log = Session.Call(() => popups.Show("x", "NoSuchPopup", 0, null, "T", "M"));
        Assert.Contains("wrong popup prefab name: NoSuchPopup", log);

        // These popups show one at a time: the second waits hidden until the first is hidden.
        Session.Call(() => popups.Show("first", "MessagePopup", 5, null, "FIRST", "one"));
        Session.Call(() => popups.Show("second", "MessagePopup", 5, null, "SECOND", "two", "OK", (System.Action)(() => { })));
        Assert.Equal("FIRST", Session.Text(Panel + "first/titleText"));
        Assert.False(Session.Shown(Panel + "second"));

        Session.Call(() => popups.Hide("first"));
        Assert.False(Session.Shown(Panel + "first"));
        Assert.Equal("SECOND", Session.Text(Panel + "second/titleText"));
        Assert.Equal("OK", Session.Text(Panel + "second/Button1/Text"));

        // Shown again, the popup's button runs only the newest action.
        popupBehaviour second = GameObject.Find(Panel + "second").GetComponent<popupBehaviour>();
        int first = 0, again = 0;
        // Each new Show replaces the button's action, so one press runs only the latest one, once.
        Session.Call(() => second.Show(null, "SECOND", "two", "OK", (System.Action)(() => first++)));
        Session.Call(() => second.Show(null, "SECOND", "two", "OK", (System.Action)(() => again++)));
        Session.Run("call " + Panel + "second/Button1 Button.onClick.Invoke");
        Assert.Equal((0, 1), (first, again));
    }
}

public class RecyclingListTests
{
    /// <summary>
    /// Reads the team names of the grid's children in child order.
    /// </summary>
    static string[] Shown()
    {
        Transform grid = GameObject.Find("ScrollView/Grid").transform;
        return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<Gamelogic.TestItem>().teamName.text).ToArray();
    }

    [Fact]
    public void ItemsAreRecycledAsTheListScrolls()
    {
        // The list starts with items 0 to 6 shown.
        Session.Start(null, "--scene", Program.RecyclingListScene);
        Assert.Equal(new[] { "0", "1", "2", "3", "4", "5", "6" }, Shown());

        UIScrollView view = Object.FindObjectOfType<UIScrollView>();
        // The first move up by 450 shifts the window by one item at once, while the second needs a
        // one-second wait and ends on 3 to 9.
        Session.Call(() => view.MoveRelative(new Vector3(0, 450, 0)));
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, Shown());
        Session.Call(() => view.MoveRelative(new Vector3(0, 450, 0)));
        Session.Run("wait 1");
        Assert.Equal(new[] { "3", "4", "5", "6", "7", "8", "9" }, Shown());
        // Moving back down by 450 recycles items at the top again and ends on 2 to 8.
        Session.Call(() => view.MoveRelative(new Vector3(0, -450, 0)));
        Session.Run("wait 1");
        Assert.Equal(new[] { "2", "3", "4", "5", "6", "7", "8" }, Shown());
    }

    [Fact]
    public void ScrollingBackDownReachesTheFirstItemAgain()
    {
        Session.Start(null, "--scene", Program.RecyclingListScene);
        UIScrollView view = Object.FindObjectOfType<UIScrollView>();
        Session.Call(() => view.MoveRelative(new Vector3(0, 450, 0)));
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, Shown());

        // Back down by the same distance, the list returns to item 0.
        Session.Call(() => view.MoveRelative(new Vector3(0, -450, 0)));
        Session.Run("wait 1");
        Assert.Equal(new[] { "0", "1", "2", "3", "4", "5", "6" }, Shown());
    }
}

public class DebugToolTests
{
    [Fact]
    public void FrameRateWatchdogSwitchesToLowPowerBelowItsWarningAndBack()
    {
        Session.SignedUp("ann@x.io", "secret12", "ann");
        // Enters a single-player session via the drone tutorial, the scene where the watchdog
        // runs.
        Session.Run("call UIRoot/MainMenu/FightTab UIFightPage.OnSinglePlayerPressed", "wait 3", "call UIRoot/DroneTutorial UIDroneTutorialPage.OnBeginPressed", "wait 3");
        perfTest perf = Object.FindObjectOfType<perfTest>();
        Camera background = GameObject.Find("CameraBackground").GetComponent<Camera>();
        Session.Run("wait 4");
        Assert.Equal(perfTest.perfLevel.normal, perf._perfLevel);

        // Raising the warning threshold to 40 must switch to the low level within 2 seconds, log
        // the material swap and disable the background camera.
        perf.lowFPSWarning = 40;
        Assert.Contains("SWAPPING MATERIAL", Session.Run("wait 2"));
        Assert.Equal(perfTest.perfLevel.low, perf._perfLevel);
        Assert.False(background.enabled);

        // Lowering it to 15 must restore the normal level and re-enable that camera.
        perf.lowFPSWarning = 15;
        Session.Run("wait 2");
        Assert.Equal(perfTest.perfLevel.normal, perf._perfLevel);
        Assert.True(background.enabled);
    }
}
