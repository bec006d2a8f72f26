using UnityEngine;

/// <summary>
/// Example script that changes the color of the sprite based on the value of the progress bar.
/// </summary>

[AddComponentMenu("NGUI/Examples/Slider Colors")]
public class UISliderColors : MonoBehaviour
{
	public Color[] colors = new Color[] { Color.red, Color.yellow, Color.green };
	public UISprite sprite;

	UIProgressBar mBar;
	UIBasicSprite mSprite;

	void Start ()
	{
		mBar = GetComponent<UIProgressBar>();
		mSprite = GetComponent<UIBasicSprite>();
		// Colours the sprite at once, so the first frame is already right.
		Update();
	}

	void Update ()
	{
		if (sprite == null || colors.Length == 0) return;

		// Spreads the value over the gaps; 0.75 with three colours gives 1.5, halfway between the
		// second and third.
		float val = ((mBar != null) ? mBar.value : mSprite.fillAmount) * (colors.Length - 1);

		int index = Mathf.FloorToInt(val);
		Color c = colors[0];

		if (index >= 0)
		{
			if (index + 1 < colors.Length)
			{
				float factor = val - index;
				c = Color.Lerp(colors[index], colors[index + 1], factor);
			}
			else if (index < colors.Length) c = colors[index];
			else c = colors[colors.Length - 1];
		}

		// Only RGB comes from the table; the sprite keeps its own alpha.
		c.a = sprite.color.a;
		sprite.color = c;
	}
}
