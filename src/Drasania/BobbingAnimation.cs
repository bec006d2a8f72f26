/*
 * Moves the object's y on a sine wave around the height captured by StartAnimation, while
 * StopAnimation hides the object.
 */
using UnityEngine;

namespace DrasaNia
{
	/// <summary>Bobs its object up and down (the tutorial's arrow) while started.</summary>
	public class BobbingAnimation : MonoBehaviour
	{
		public float amplitude = 0.1f;
		public float period = 1f;
		bool playing;
		float startY;
		float startTime;

		public void StartAnimation()
		{
			gameObject.SetActive(true);
			playing = true;
			startY = transform.position.y;
			startTime = Time.time;
		}

		public void StopAnimation()
		{
			playing = false;
			gameObject.SetActive(false);
		}

		public void Update()
		{
			if (playing)
			{
				Vector3 p = transform.position;
				// With amplitude 0.1 and period 1, a quarter second after start y is startY + 0.1,
				// and at half a second it is startY again.
				transform.position = new Vector3(p.x, startY + amplitude * Mathf.Sin(2 * Mathf.PI * (Time.time - startTime) / period), p.z);
			}
		}
	}
}
