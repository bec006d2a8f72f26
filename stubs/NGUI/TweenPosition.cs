// Stand-in for NGUI's TweenPosition: tweens the object's local or world position.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    protected override void OnUpdate(float t)
    {
        Vector3 value = Vector3.Lerp(from, to, t);
        if (worldSpace)
            transform.position = value;
        else
            transform.localPosition = value;
    }
}
