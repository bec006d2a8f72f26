// Stand-in for NGUI's TweenAlpha: tweens an alpha value (kept; nothing is drawn).
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value { get; set; } = 1f;

    protected override void OnUpdate(float t)
    {
        value = Mathf.Lerp(from, to, t);
    }
}
