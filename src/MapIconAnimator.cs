/*
 * Fades a set of SetVertexColors components in or out over animationTime by changing only their
 * alpha, then runs OnAnimationInDone or OnAnimationOutDone. Calls on an object that is not itself
 * active are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DrasaNia;
using UnityEngine;
using Console = DrasaNia.Console;

public class MapIconAnimator : GameBehaviour
{
    public float animationTime;
    public List<SetVertexColors> objectsToAnimate;
    public Renderer mainIconRenderer;

    public Action OnAnimationOutDone { get; set; }
    public Action OnAnimationInDone { get; set; }

    public void AnimateOut()
    {
        // Unity cannot run coroutines on an inactive object, so this returns early and the out
        // callback does not fire.
        if (!gameObject.activeSelf) return;
        StartCoroutine(AnimateOut__());
    }

    public void AnimateIn()
    {
        if (!gameObject.activeSelf) return;
        StartCoroutine(AnimateIn__());
    }

    private IEnumerator AnimateIn__()
    {
        float time = 0.0f;

        while (time < animationTime)
        {
            var fraction = time / animationTime;
            SetVertexColors(fraction);
            time += Time.deltaTime;

            yield return null;
        }

        // The loop's last fraction is below 1, so full alpha is set here before the callback; the
        // fade-out likewise sets 0 at its end.
        SetVertexColors(1.0f);
        if (OnAnimationInDone != null) OnAnimationInDone();
    }


    private void SetVertexColors(float fraction)
    {
        foreach (var objectToAnimate in objectsToAnimate)
        {
            var color = objectToAnimate.color;
            // RGB is kept and alpha replaced; UpdateColors then applies the new colour.
            var colorWithUpdatedAlpha = new Color(color.r, color.g, color.b, fraction);
            objectToAnimate.color = colorWithUpdatedAlpha;
            objectToAnimate.UpdateColors();
        }
    }

    private IEnumerator AnimateOut__()
    {
        float time = 0.0f;

        while (time < animationTime)
        {
            var fraction = time / animationTime;
            SetVertexColors(1.0f - fraction);
            time += Time.deltaTime;

            yield return null;
        }

        SetVertexColors(0.0f);
        if (OnAnimationOutDone != null) OnAnimationOutDone();
    }
}
