/*
 * Shows a wave number by giving one digit image per decimal digit its sprite, then fading those
 * digits and a caption from black to white and back; when the caption's fade ends, the drone game
 * manager begins the next wave.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class WaveHud : MonoBehaviour
{

    public Sprite[] numbers;
    public Image WaveText;
    public Image[] Digits;

    // Use this for initialization
    void Start()
    {

    }

    public void ShowWave(int wavenumber, float duration)
    {

        string wavenumberstr = wavenumber.ToString();

        // Each character becomes a sprite index, so 12 gives [1, 2].
        int[] digitsToDisplay = wavenumberstr.Select(digit => int.Parse(digit.ToString())).ToArray();

        // Digits needs an image for every digit shown.
        for (int i = 0; i < digitsToDisplay.Length; i++)
        {
            Digits[i].sprite = numbers[digitsToDisplay[i]];
            ManageDigit(Digits[i], duration);
        }

        WaveText.color = Color.black;
        // Fade in for a quarter, hold for half, fade out for a quarter; duration 4 gives 1s, 2s,
        // 1s.
        WaveText.DOColor(Color.white, duration * 0.25f).OnComplete(() =>
        {
            WaveText.DOColor(Color.black, duration * 0.25f).SetDelay(duration * 0.5f).OnComplete(() =>
            {
                // Only the caption's tween starts the next wave, not the digit tweens.
                IZSingleton<DroneGameManager>.Instance.beginNextWave();
            });
        });
    }

    public void ManageDigit(Image digit, float duration)
    {
        digit.color = Color.black;
        digit.gameObject.SetActive(true);
        digit.DOColor(Color.white, duration * 0.25f).OnComplete(() =>
        {
            digit.DOColor(Color.black, duration * 0.25f).SetDelay(duration * 0.5f).OnComplete(() =>
            {
                // Hides the digit once its fade-out completes.
                digit.gameObject.SetActive(false);
            });
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
