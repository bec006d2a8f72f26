using System.Collections;
using UnityEngine;

/// <summary>
/// The tabs of a page (its child Tab objects, in order): one shows at a time, and the highlight
/// moves to its button.
/// </summary>
public class TabManager : MonoBehaviour
{
    public TabHighlight highlight;

    public Tab currentTab { get; private set; }

    private Tab[] tabs;

    /// <summary>
    /// Shows the first selected tab one frame after start, when the highlight has its text.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        tabs = gameObject.GetComponentsInChildren<Tab>(true);
        for (int i = 0; i < tabs.Length; i++)
        {
            if (tabs[i] != currentTab)
                tabs[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < tabs.Length; i++)
        {
            if (tabs[i].isFirstSelected)
                ShowTab(i);
        }
    }

    public void ShowTab(int index)
    {
        if (tabs == null)
            tabs = gameObject.GetComponentsInChildren<Tab>(true);
        if (index < 0 || index >= tabs.Length || tabs[index] == currentTab)
            return;
        if (currentTab != null)
        {
            currentTab.isCurrentTable = false;
            currentTab.OnHide();
            currentTab.gameObject.SetActive(false);
        }
        currentTab = tabs[index];
        currentTab.isCurrentTable = true;
        currentTab.gameObject.SetActive(true);
        currentTab.OnShow();
        if (highlight != null && currentTab.button != null)
            highlight.CallSelector(currentTab.button.transform, currentTab.tabName);
    }
}
