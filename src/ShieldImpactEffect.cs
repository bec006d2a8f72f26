/*
 * Plays a one-shot shield hit when the object starts, using two parallel DOTween tweens. One
 * scrolls the texture over the full duration, then hides the object and sets finished. The other
 * tints from StartShield to TargetShield and back, each half taking half the duration.
 */
using DG.Tweening;
using UnityEngine;

public class ShieldImpactEffect : MonoBehaviour
{
    MeshRenderer render;
    public Color TargetShield;
    public Color StartShield;
    [HideInInspector]
    public bool finished;
    public float duration = 0.4f;

    void Start()
    {
        render = this.GetComponent<MeshRenderer>();
        finished = false;
        StartEffect();
    }

    public void StartEffect()
    {
        // render is only set in Start, so a call before Start, or with no MeshRenderer, plays
        // nothing and leaves finished false.
        if (render != null)
        {
            gameObject.SetActive(true);
            DOTween.To(x =>
            {
                SetAttribute(x);
            }, 0, 1, duration).OnComplete(() =>
            {
                finished = true;
                gameObject.SetActive(false);
            });
            DOTween.To(x =>
            {
                ColorFade(x);
            }, 0, 1, duration * 0.5f).OnComplete(() =>
            {
                DOTween.To(x =>
                {
                    ColorFade(x);
                }, 1, 0, duration * 0.5f);
            });
        }
    }

    void SetAttribute(float value)
    {
        // At value 1 the offset reaches 1 - 6 = -5, so the texture scrolls six tile lengths.
        render.material.mainTextureOffset = new Vector2(0, 1 - value * 6);
    }

    void ColorFade(float value)
    {
        Color newColor = Color.Lerp(StartShield, TargetShield, value);
        render.material.SetColor("_TintColor", newColor);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
