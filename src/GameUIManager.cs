using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Navigation of the older NGUI page system: the UIPages under the scene's UI root by name (their
/// tweened controls, which show and hide them), the page shown before, and the page to open once a
/// scene load ends. Kept across scenes; the pages are looked up again after each load.
/// </summary>
[Prefab("GameUIManager")]
public class GameUIManager : IZSingleton<GameUIManager>
{
    /// <summary>The page a page's back navigation returns to.</summary>
    public static string previousPageName = string.Empty;

    /// <summary>The page to show once the scene being loaded is in; empty for none.</summary>
    public static string temporaryTargetPageName = string.Empty;

    private Dictionary<string, TweenedControl> m_Pages;
    private bool showTargetPage;

    public static Dictionary<string, TweenedControl> pages
    {
        get
        {
            if (Instance.m_Pages == null)
                Instance.SetPages();
            return Instance.m_Pages;
        }
    }

    private void SetPages()
    {
        m_Pages = new Dictionary<string, TweenedControl>();
        GameObject root = GameObject.FindGameObjectWithTag(Global.uiRootTag);
        if (root == null)
            return;
        foreach (UIPage page in root.GetComponentsInChildren<UIPage>(true))
        {
            if (!m_Pages.ContainsKey(page.name))
                m_Pages.Add(page.name, page.tweenedControl);
            else
                Debug.LogWarning("GameUIManager: pages with the same name found - " + page.name);
        }
    }

    public override void OnAwake()
    {
        isPersistent = true;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            m_Pages = null;
            if (temporaryTargetPageName != string.Empty)
                showTargetPage = true;
        };
    }

    /// <summary>
    /// The target page opens here rather than on the load itself, once the new scene's objects have
    /// run their own setup; an unknown name is dropped.
    /// </summary>
    private void LateUpdate()
    {
        if (!showTargetPage)
            return;
        showTargetPage = false;
        string target = temporaryTargetPageName;
        temporaryTargetPageName = string.Empty;
        if (pages.ContainsKey(target))
            pages[target].show = true;
    }
}
