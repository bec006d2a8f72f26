using UnityEngine;

/// <summary>
/// Sets the duration of the child tweens based on the current progress bar value.
/// </summary>

public class Tutorial5 : MonoBehaviour
{
	public void SetDurationToCurrentProgress ()
	{
		var tweens = GetComponentsInChildren<UITweener>();
		// Full progress gives 0.5 second tweens and empty gives 2 seconds.
		foreach (var tw in tweens) tw.duration = Mathf.Lerp(2f, 0.5f, UIProgressBar.current.value);
	}
}
