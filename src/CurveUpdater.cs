/*
 * Steps time along an AnimationCurve and exposes the sampled value. SetStart rewinds to time zero;
 * each Update first waits out delay seconds and then advances by deltaTime times speed, up to the
 * time of the last key, setting isCompleted there. SetEnd jumps straight to the last key and marks
 * the curve complete.
 */
using UnityEngine;

[System.Serializable]
public class CurveUpdater
{
    [HideInInspector]
    public float value = 0f;
    public float delay = 0f;
    public float speed = 1f;
    [SerializeField]
    private AnimationCurve curve;

    [HideInInspector]
    public bool isCompleted = false;

    private float elapsedTime;
    private float duration;
    private float elapsedDelay;

    public void SetStart()
    {
        elapsedDelay = 0f;
        elapsedTime = 0f;
        isCompleted = false;
        value = curve.Evaluate(elapsedTime);
        // duration is set only here, so SetStart must run before Update can advance. A curve with
        // no keys makes this index out of range.
        duration = curve.keys[(curve.keys.Length - 1)].time;
    }

    public void SetEnd()
    {
        elapsedDelay = delay;
        elapsedTime = (curve.keys[(curve.keys.Length - 1)].time);
        isCompleted = true;
        value = curve.Evaluate(elapsedTime);
    }

    public void Update()
    {
        if (isCompleted)
        {
            return;
        }
        if (elapsedDelay < delay)
        {
            elapsedDelay += Time.deltaTime;
            return;
        }

        // Clamping to duration makes the exact equality test below hold on the final step.
        elapsedTime = Mathf.Min(duration, (elapsedTime + Time.deltaTime * speed));
        value = curve.Evaluate(elapsedTime);
        if (elapsedTime == duration)
        {
            isCompleted = true;
        }
    }
}
