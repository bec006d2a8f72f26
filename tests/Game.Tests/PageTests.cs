/*
 * Checks page switching in the main scene: a named page slides in over the current one, a page can
 * be shown together with a scene load, and a switch asked for while a slide is still running is
 * dropped. Page finds pages by name under PageManager.root, including inactive ones. Each test
 * starts with Session.StartInMain and uses waits for the slides to finish.
 */
using UnityEngine;
using Xunit;

public class PageTests
{
    /// <summary>
    /// Searches inactive children too, since hidden pages are inactive. Returns null when no page
    /// has the name.
    /// </summary>
    static GameObject Page(string name)
    {
        foreach (Page page in PageManager.root.GetComponentsInChildren<Page>(true))
        {
            if (page.name == name)
                return page.gameObject;
        }
        return null;
    }

    [Fact]
    public void ShowPageSlidesTheCurrentPageOutAndTheNamedOneIn()
    {
        Session.StartInMain();
        Assert.True(Page("LandingPage").activeSelf);

        // After 0.5 s the slide is done and the new page rests at local x 0.
        Session.Run("call UIRoot/LandingPage UILandingPage.ShowPage AddInceptorPage", "wait 0.5");

        Assert.False(Page("LandingPage").activeSelf);
        Assert.True(Page("AddInceptorPage").activeSelf);
        Assert.Equal(0f, Page("AddInceptorPage").transform.localPosition.x);

        // Asking for the page already shown leaves it shown.
        Session.Run("call UIRoot/AddInceptorPage UIAddInceptorPage.ShowPage AddInceptorPage", "wait 0.5");
        Assert.True(Page("AddInceptorPage").activeSelf);
    }

    [Fact]
    public void ShowPageWithASceneFadesLoadsItAndOpensTheStoredPage()
    {
        Session.StartInMain();
        PageManager manager = PageManager.Instance;
        GameObject oldRoot = PageManager.root;

        // Half a second in, the fade has not loaded the scene yet and the old root still exists.
        // After one more second, Unity's == null shows the old root destroyed, while the same
        // PageManager instance survives into the new scene.
        manager.ShowPage("TakePicturePage", Global.FPSMainSceneName);
        Session.Run("wait 0.5");
        Assert.Equal("Main", Session.Run("scene").Trim());
        Assert.True(oldRoot != null);
        Session.Run("wait 1");

        Assert.True(oldRoot == null);
        Assert.Same(manager, PageManager.Instance);
        Assert.True(Page("TakePicturePage").activeSelf);
        Session.Run("wait 0.5");
        Assert.False(Page("LandingPage").activeSelf);
    }

    [Fact]
    public void SwitchWhileTheCurrentPageIsStillSlidingIsIgnored()
    {
        Session.StartInMain();
        Session.Run("call UIRoot/LandingPage UILandingPage.ShowPage AddInceptorPage", "wait 0.5");

        // LandingPage is still sliding in from the previous call, so the next ShowPage is ignored.
        Session.Run("call UIRoot/AddInceptorPage UIAddInceptorPage.ShowPage LandingPage");
        Session.Run("call UIRoot/LandingPage UILandingPage.ShowPage TakePicturePage");
        Assert.False(Page("TakePicturePage").activeSelf);

        // Once the slide has finished, the same request goes through.
        Session.Run("wait 0.5", "call UIRoot/LandingPage UILandingPage.ShowPage TakePicturePage");
        Assert.True(Page("TakePicturePage").activeSelf);
    }
}
