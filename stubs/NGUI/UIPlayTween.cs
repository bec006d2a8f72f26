// Stand-in for NGUI's UIPlayTween: plays the tweens of its target (its own object unless set)
// forward or back, runs onFinished when they all end, and switches the target off after the
// direction its disable condition names.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget { get; set; }
    public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
    public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    int running;
    bool forward;

    public void Play(bool forward)
    {
        GameObject target = tweenTarget != null ? tweenTarget : gameObject;
        if (!target.activeInHierarchy)
        {
            if (ifDisabledOnPlay != EnableCondition.EnableThenPlay)
                return;
            NGUITools.SetActive(target, true);
        }
        this.forward = forward;
        UITweener[] tweens = target.GetComponents<UITweener>();
        running = tweens.Length;
        foreach (UITweener tween in tweens)
        {
            EventDelegate.Add(tween.onFinished, OnTweenFinished, true);
            tween.Play(forward);
        }
        if (running == 0)
            Finish(target);
    }

    void OnTweenFinished()
    {
        if (--running == 0)
            Finish(tweenTarget != null ? tweenTarget : gameObject);
    }

    void Finish(GameObject target)
    {
        EventDelegate.Execute(onFinished);
        if ((int)disableWhenFinished == (forward ? 1 : -1))
            NGUITools.SetActive(target, false);
    }
}
