/*
 * Animated value bar. Init sets the value, the maximum and the bar width at once. UpdateBarValue
 * sets a clamped target, and Update eases toward it each frame, resizing the bar and updating the
 * label until the value reaches the target.
 */
using UnityEngine;

namespace DrasaNia
{
    public class SizeBarWidget : GameBehaviour
    {
        public UI2DSprite backgroundBarSprite;
        public UILabel valueLabel, maxValueLabel;
        public int minBarWidth, maxBarWidth;

        public string separetor = string.Empty;
        public float animationDuration = 0.6f;

        int currentValue;
        int maxValue;
        int targetValue;

        float delta;
        

        public void Init(int v, int m)
        {
            currentValue = v;
            maxValue = m;
            targetValue = Mathf.Clamp(currentValue, 0, maxValue);

            // Width is value*maxBarWidth/maxValue, clamped to the range. Example: 30 of 120 with a
            // max width of 200 gives 50.
            backgroundBarSprite.width = Mathf.Clamp((currentValue * maxBarWidth) / maxValue, minBarWidth, maxBarWidth);
            valueLabel.text = Mathf.RoundToInt(currentValue).ToString();
        }

        public void UpdateBarValue(int value)
        {
            targetValue = Mathf.Clamp(value, 0, maxValue);
            delta = 0;
        }

        public void Update()
        {
            if (currentValue == targetValue)
                return;
            
            // delta grows by frame time over animationDuration, and each step lerps from the
            // current value, so steps shrink as the gap closes. Once delta reaches 1, Lerp returns
            // the target and the early return stops the animation.
            currentValue = Mathf.RoundToInt(Mathf.Lerp(currentValue, targetValue, delta));
            backgroundBarSprite.width = Mathf.Clamp((currentValue * maxBarWidth)/maxValue, minBarWidth, maxBarWidth);
            valueLabel.text = Mathf.RoundToInt(currentValue).ToString();

           delta += Time.deltaTime / animationDuration;
        }
    }
}
