/*
 * Counts down from mDuration once per second and shows the remaining seconds in a Text on the same
 * object. A sound can play on each tick, and each endAction delegate is executed at the end.
 * cStart begins a run; ResetCountDown only resets the displayed number.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SimpleCountdown : MonoBehaviour {

    public int mDuration = 5;
	Text text;
	public List<EventDelegate> endAction;
	public bool soundEnabled = true;

	// Use this for initialization
	void Start () 
	{
	}

	IEnumerator Countdown(int duration) {

		// With mDuration 5, the text shows 4 down to 0 over five seconds, and the sound plays six
		// times, counting the call in cStart.
		while (duration > 0) {
			yield return new WaitForSeconds(1);
			duration--;
			if (text != null) {
				text.text = duration.ToString();
			}
			if (soundEnabled)
			{
				SoundManager.Instance.Count10To4();
			}
		}
		foreach (EventDelegate action in endAction)
		{
			action.Execute();
		}
	}

	#region pubic methods to enable control
	internal void ResetCountDown()
	{
        // The Text is looked up lazily, so either entry point can be called first.
        if (text == null)
        {
            text = GetComponent<Text>();
        }
        if (text != null)
		{
			text.text = mDuration.ToString();
		}
	}

	internal void cStart()
	{
        if (text == null)
        {
            text = GetComponent<Text>();
        }
        if (soundEnabled)
		{
			SoundManager.Instance.Count10To4();
		}
		// Each call starts its own coroutine; none is stopped here.
		StartCoroutine(Countdown(mDuration));
	}

	#endregion

}
