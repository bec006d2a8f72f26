/*
 * Widget that shows and hides itself by playing an NGUI UIPlayTween instead of switching itself on
 * or off directly. Show plays the tween forward and raises OnShow when it finishes. Hide plays it
 * in reverse, raises OnHide, and then sets the active state according to the tween's disable
 * condition. The handlers are added as one-shot callbacks, so each runs only for the tween they
 * were added with.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
[RequireComponent(typeof(UIPlayTween))]
[RequireComponent(typeof(TweenAlpha))]
public class TweenedControl : WidgetControl
{
    UIPlayTween m_PlayTween;

    public UIPlayTween playTween
    {
        get
        {
            if (m_PlayTween == null)
                m_PlayTween = GetComponent<UIPlayTween>();
            return m_PlayTween;
        }
    }


    protected override void Start()
    {
        base.Start();
        // With DisableAfterReverse, the active state is set from showOnStart, after base.Start has
        // set it.
        if (playTween.disableWhenFinished == AnimationOrTween.DisableCondition.DisableAfterReverse)
        {
            NGUITools.SetActive(gameObject, showOnStart);
        }
        // Marking the widget started here applies any show request made before start without
        // waiting for the first Update.
        isStarted = true;
    }

    protected override void Show()
    {
        EventDelegate.Add(playTween.onFinished, TriggerOnShow, true);
        playTween.Play(true);
    }

    protected override void Hide()
    {
        EventDelegate.Add(playTween.onFinished, TriggerOnHide, true);
        EventDelegate.Add(playTween.onFinished, () =>
        {
            // The object is deactivated only when the tween's condition is DisableAfterReverse;
            // otherwise it is set active.
            NGUITools.SetActive(gameObject, playTween.disableWhenFinished != AnimationOrTween.DisableCondition.DisableAfterReverse);
        }
        , true);
        playTween.Play(false);
    }
}
