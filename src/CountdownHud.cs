/*
 * Shows a per-second countdown by swapping the front and back number sprites, using values pushed
 * into UpdateTimer. Updates take effect only after StartTimer or HideInitHud sets CanStart. A
 * sprite swap also waits on the NumberHud requestChange flag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CountdownHud : MonoBehaviour
{
    public List<Sprite> numbers;
    public Image numberHud,
           backNumber;
    public NumberHud numberComponent;
    public float Timer = 9.4f;
    public Animator intHud;
    public bool CanStart;
    private int oldseconds;
    private int newseconds;
    void Start()
    {
        // Start replaces the inspector Timer value with the sprite count, so the first rounded
        // second in StartTimer equals numbers.Count.
        Timer = numbers.Count;
    }

    public void InitTimer()
    {
        gameObject.SetActive(true);
    }
    public void StartTimer()
    {
        CanStart = true;
        numberHud.sprite = numbers[numbers.Count - 1];
        backNumber.sprite = numberHud.sprite;
        newseconds = Mathf.RoundToInt(Timer);
        oldseconds = newseconds;
        numberComponent.requestChange = true;
    }


    public void HideInitHud()
    {
        intHud.SetBool("FadeOut", true);
        CanStart = true;
    }

    public void DeactivateMe()
    {
        CanStart = false;
        gameObject.SetActive(false);
    }

    public void UpdateTimer(float timerValue)
    {
        if (CanStart)
        {
            Timer = timerValue;
            if (Timer >= 0f)
            {
                newseconds = Mathf.RoundToInt(Timer);
                if (Timer > 10)
                {
                    oldseconds = newseconds;
                    return;
                }
                // Example: timerValue 3.6 rounds to 4; with oldseconds 5 and requestChange set,
                // numbers[4] is shown. Any second beyond the last index reuses the last sprite.
                if (numberComponent.requestChange && newseconds != oldseconds)
                {
                    numberHud.sprite = numbers[Mathf.Clamp(newseconds, 0, numbers.Count - 1)];
                    backNumber.sprite = numberHud.sprite;
                    numberComponent.ActivateMe();

                }
                oldseconds = newseconds;
            }
        }
    }
}
