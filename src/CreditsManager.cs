/*
 * Auto-scrolls a credits ScrollRect from top to bottom each time the object is enabled. The loop
 * stops at the bottom, when StopScrollRoutine sets the flag, or when the object is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditsManager : MonoBehaviour {

	public ScrollRect scroll;
	bool isClicked = false;
	public float scrollRate = 1f;

	void OnEnable() {
		Debug.Log ("guarda " + scroll.verticalNormalizedPosition);
		StartCoroutine (scrollRoutine ());
	}

	public void printValue(){
		Debug.Log ("guarda " + scroll.verticalNormalizedPosition);
	}

	public void OnDisable() {
		StopScrollRoutine ();
	}

	IEnumerator scrollRoutine(){
		isClicked = false;
		scroll.verticalNormalizedPosition = 1;
		while((scroll.verticalNormalizedPosition > 0) && (!isClicked))
		{

			// Moves scrollRate normalized units per second; with scrollRate 0.5 a full pass takes
			// about two seconds.
			scroll.verticalNormalizedPosition = scroll.verticalNormalizedPosition - (Time.deltaTime * scrollRate);
			yield return null;
		}

		isClicked = false;
		yield return null;
	}

	public void StopScrollRoutine(){
		// The loop sees this flag on its next frame and ends.
		isClicked = true;
		StopCoroutine (scrollRoutine ());
	}

}
