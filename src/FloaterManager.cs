/*
 * Animates a floating damage label. StartFloater fades the four texts in while moving the label
 * from start to target, and Update counts duration down. When duration reaches zero, EndFloater
 * fades the texts out near target and then destroys the object. UpdateValue refreshes the number
 * and extends the lifetime.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FloaterManager : MonoBehaviour
{
    public Text TextDM;
    public Text TextDMbg;
    public Text dmgFG;
    public Text dmgBG;
    public bool destroyme;
    public Transform start, target;
    public float duration = 3;
    void Start()
    {
    }
    public void StartFloater()
    {
        gameObject.SetActive(true);
        DOTween.To(x => SetAttribute(x), 0f, 1f, 0.33f);
    }
    public void EndFloater()
    {
        DOTween.To(x => ExitAttribute(x), 1f, 0f, 0.15f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
    private void SetAttribute(float x)
    {
        TextDM.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), x);
        TextDMbg.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), x);
        dmgFG.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), x);
        dmgBG.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), x);
        transform.position = Vector3.Lerp(start.position, target.position, x);
    }
    public void ExitAttribute(float x)
    {
        TextDM.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), x);
        TextDMbg.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), x);
        dmgFG.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), x);
        dmgBG.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), x);
        // x runs from 1 down to 0 here, so the label rises from target toward half a unit above it
        // while its alpha drops to zero.
        transform.position = Vector3.Lerp(target.position + (Vector3.up * 0.5f), target.position, x);
    }
    public void UpdateValue(int dmg)
    {
        if (!destroyme)
        {
            // Adds one second and caps the result at 2: a duration of 3 becomes 2, and 0.4 becomes
            // 1.4. Once destroyme is set, the lifetime is no longer extended.
            duration = Mathf.Clamp(duration += 1, 0, 2);
        }
        dmgFG.text = dmg.ToString();
        dmgBG.text = dmg.ToString();
    }
    void Update()
    {
        if (duration > 0)
        {
            duration -= Time.deltaTime;
        }
        else
        {
            duration = 0;
            if (!destroyme)
            {
                EndFloater();
                // destroyme makes EndFloater run only once, even though Update keeps ticking
                // during the exit tween.
                destroyme = true;
            }
        }
    }
}
