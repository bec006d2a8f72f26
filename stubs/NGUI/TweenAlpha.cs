// Stand-in for NGUI's TweenAlpha: fades an alpha value, and the widget's, between from and to.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value { get; set; } = 1f;

    protected override void OnUpdate(float t)
    {
        value = Mathf.Lerp(from, to, t);
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color = new Color(widget.color.r, widget.color.g, widget.color.b, value);
    }
}
