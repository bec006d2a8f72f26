using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The show animation of a UIVXPage: each time the page is enabled it waits for the page's slide
/// in, then raises OnShow.
/// </summary>
public class UIVXPageTweener : MonoBehaviour
{
    /// <summary>
    /// As long as Page.Show's slide.
    /// </summary>
    public float showDuration = 0.25f;

    public event Action<UIVXPageTweener> OnShow;

    private void OnEnable()
    {
        StartCoroutine(Showing());
    }

    private IEnumerator Showing()
    {
        yield return new WaitForSeconds(showDuration);
        if (OnShow != null)
            OnShow(this);
    }
}
