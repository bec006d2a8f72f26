// Stand-in for NGUI's tweens (TweenAlpha, TweenColor): playing forward sets the end value at once,
// playing in reverse the start value. No time passes.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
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

    protected abstract void Play(bool forward);
}
