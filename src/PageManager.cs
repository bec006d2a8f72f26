/*
 * Keeps a table of the named Page objects under the UI root and switches between them, remembering
 * the last one hidden so it can be shown again. A switch that names another scene stores the page
 * name, fades out and then loads that scene. After each scene load the table is rebuilt from the
 * new root, and the next LateUpdate shows the stored page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

/// This class is supper import to controller each page in the scene
[Prefab("PageManager")]
public class PageManager : IZSingleton<PageManager>
{
    #region A
    /// <summary>
    /// The root is found by tag on first use and cached; while no object carries the tag, the
    /// search runs again on every access.
    /// </summary>
    public static GameObject root
    {
        get
        {
            if (Instance.m_Root == null)
                Instance.m_Root = GameObject.FindGameObjectWithTag(Global.uiRootTag);
            return Instance.m_Root;
        }
    }
    #endregion

    #region P
    private void SetPages()
    {
        // A new table replaces the old one, so pages from the previous scene are dropped; with no
        // root it stays empty.
        pages = new Dictionary<string, Page>();
        if (root == null)
            return;
        // Passing true includes inactive children, so hidden pages are registered too.
        Page[] components = root.GetComponentsInChildren<Page>(true);
        if (components == null)
            return;
        foreach (var page in components)
        {
            // Pages are keyed by object name, and the first one found under a name wins.
            if (!Instance.pages.ContainsKey(page.name))
                Instance.pages.Add(page.name, page);
            else
                Debug.LogWarning("GameUIManager: pages with the same name found - " + page.name);
        }
    }
    #endregion

    #region S
    public void AddPage(Page page)
    {
        if (page.showOnStart) currentPage = page;
        if (pages == null) pages = new Dictionary<string, Page>();
        if (!pages.ContainsKey(page.gameObject.name))
            pages.Add(page.gameObject.name, page);
    }
    public void ShowPage(string pageName)
    {
        // A switch is refused while a current page exists but is not showing.
        if (currentPage != null && !currentPage.isShowing) return;
        if (!pages.ContainsKey(pageName) || pages[pageName] == currentPage) return;
        if (currentPage != null)
        {
            previousPage = currentPage;
            currentPage.Hide();
        }
        Page newPage = pages[pageName];
        newPage.Show();
    }
    public void ShowPage(string nextPageName = "", string targetSceneName = "")
    {
        // An empty scene name means a switch within the scene that is already loaded.
        if (targetSceneName.Equals(string.Empty))
        {
            ShowPage(nextPageName);
            return;
        }
        if (!string.IsNullOrEmpty(nextPageName))
            temporaryTargetPageName = nextPageName;
        FadeManager.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene(targetSceneName, LoadSceneMode.Single);
        }, 1f, false);
    }
    public void ShowPreviousPage()
    {
        if (previousPage == null) return;
        ShowPage(previousPage.gameObject.name);
    }
    public void SetCurrentPage(Page page)
    {
        currentPage = page;
    }
    #endregion

    #region Var
    private GameObject m_Root;
    private bool showPageOnStart;
    private Page currentPage;
    private Page previousPage;
    private Page newPage;
    private Dictionary<string, Page> pages = new Dictionary<string, Page>();
    private string temporaryTargetPageName = string.Empty;
    #endregion

    #region GameFlow
    public override void OnAwake()
    {
        base.isPersistent = true;
        Canvas.GetDefaultCanvasMaterial().enableInstancing = true;
        SceneManager.sceneLoaded += (e, a) =>
        {
            SetPages();
            // A stored name sets the flag, so LateUpdate shows that page once the new table is in
            // place.
            if (temporaryTargetPageName != string.Empty)
                showPageOnStart = true;
        };
    }
    private void LateUpdate()
    {
        if (showPageOnStart)
        {
            // An unknown target name is dropped silently; the target and the flag are cleared either way.
            if (pages.ContainsKey(temporaryTargetPageName))
                ShowPage(temporaryTargetPageName);
            temporaryTargetPageName = string.Empty;
            showPageOnStart = false;
        }
    }
    #endregion
}
