using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match's screen effects: a red flash when the player is hit, the near-to-death overlay, the
/// claymore and EMP flashes, the shake of the camera on a shot, and the fade from grey to colour
/// when a round starts (saturation, 0 grey to 1 full colour).
/// </summary>
public class EffectManager : IZSingleton<EffectManager>
{
    public Image hitOverlay;
    public GameObject nearToDeathOverlay;
    public Image claymoreOverlay;
    public Image empOverlay;
    /// <summary>
    /// What a shot shakes; the camera this manager sits on when none is set.
    /// </summary>
    public Transform shakeTarget;
    public float shakeIntensity = 0.02f;
    public float hitFlashDuration = 0.3f;
    public float abilityFlashDuration = 1f;

    private float saturation = 1f;

    private Coroutine shaking;

    public void Hit()
    {
        Flash(hitOverlay, hitFlashDuration);
    }

    public void NearToDeathActivate()
    {
        if (nearToDeathOverlay != null)
            nearToDeathOverlay.SetActive(true);
    }

    public void NearToDeathDeactivate()
    {
        if (nearToDeathOverlay != null)
            nearToDeathOverlay.SetActive(false);
    }

    public void FireClaymore()
    {
        Flash(claymoreOverlay, abilityFlashDuration);
    }

    public void FireEmp()
    {
        Flash(empOverlay, abilityFlashDuration);
    }

    /// <summary>
    /// Brings the colour back over duration seconds, from grey.
    /// </summary>
    public void GoColor(float duration)
    {
        saturation = 0f;
        DOTween.To(x => saturation = x, 0f, 1f, duration);
    }

    /// <summary>
    /// Shakes the target for duration seconds, then puts it back where it was.
    /// </summary>
    public void ShootShake(float duration)
    {
        Transform target = shakeTarget != null ? shakeTarget : transform;
        if (shaking != null)
            return;
        shaking = StartCoroutine(Shake(target, duration));
    }

    private IEnumerator Shake(Transform target, float duration)
    {
        Vector3 rest = target.localPosition;
        float end = Time.time + duration;
        while (Time.time < end)
        {
            target.localPosition = rest + new Vector3(Random.Range(-shakeIntensity, shakeIntensity), Random.Range(-shakeIntensity, shakeIntensity), 0f);
            yield return null;
        }
        target.localPosition = rest;
        shaking = null;
    }

    /// <summary>
    /// Shows the overlay at full opacity and fades it out over duration seconds.
    /// </summary>
    private void Flash(Image overlay, float duration)
    {
        if (overlay == null)
            return;
        Color c = overlay.color;
        overlay.gameObject.SetActive(true);
        DOTween.To(x => overlay.color = new Color(c.r, c.g, c.b, x), 1f, 0f, duration);
    }
}
