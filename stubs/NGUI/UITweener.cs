// Stand-in for NGUI's UITweener: once played, moves its factor from 0 to 1 (or back) over its
// duration in the stand-in's time and applies it; a tween of style Once then runs onFinished, a
// Loop starts over and a PingPong turns back.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float factor;
    bool forward = true;
    bool playing;

    public float tweenFactor
    {
        get { return factor; }
        set
        {
            factor = Mathf.Clamp01(value);
            Sample(factor);
        }
    }

    public AnimationOrTween.Direction direction
    {
        get { return forward ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse; }
    }

    public void Play(bool forward)
    {
        this.forward = forward;
        playing = true;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    public void Play()
    {
        Play(true);
    }

    void Update()
    {
        if (!playing)
            return;
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        factor = Mathf.Clamp01(factor + (forward ? step : -step));
        Sample(factor);
        if (forward ? factor >= 1f : factor <= 0f)
        {
            if (style == Style.Loop)
                factor = forward ? 0f : 1f;
            else if (style == Style.PingPong)
                forward = !forward;
            else
            {
                // Finishing a Once tween only clears playing and leaves the tweener enabled. NGUI
                // instead sets enabled to false at the end and plays whenever the tweener is
                // enabled, while here only Play starts it.
                playing = false;
                EventDelegate.Execute(onFinished);
            }
        }
    }

    void Sample(float t)
    {
        switch (method)
        {
            case Method.EaseIn:
                t = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - t));
                break;
            case Method.EaseOut:
                t = Mathf.Sin(0.5f * Mathf.PI * t);
                break;
            case Method.EaseInOut:
                t = t - Mathf.Sin(t * 2f * Mathf.PI) / (2f * Mathf.PI);
                break;
        }
        OnUpdate(t);
    }

    protected abstract void OnUpdate(float t);
}
