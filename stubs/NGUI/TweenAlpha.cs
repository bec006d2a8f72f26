// Stand-in for NGUI's TweenAlpha: fades a widget's alpha between from and to.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Play(bool forward)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color = new Color(widget.color.r, widget.color.g, widget.color.b, forward ? to : from);
    }
}
