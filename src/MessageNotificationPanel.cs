/*
 * A notification label that fades in with new text and closes itself after selfCloseTimer seconds,
 * 8 by default, or when Close is called.
 */
using UnityEngine;


public class MessageNotificationPanel : MonoBehaviour
{
	
				public float selfCloseTimer = 8f;
				private UILabel label;
				private float timer = 0;
				private bool isOpen = false;

				// Use this for initialization
				void Start ()
				{
						// Open uses this label, so Start must run before Open.
						label = GetComponent<UILabel>();
				}
	
				// Update is called once per frame
				void Update ()
				{
		
						if (isOpen) {
								timer = timer + Time.deltaTime;
				
								if (timer >= selfCloseTimer) {
										Close ();
								}
								
						}
				}

				public void Open (string text)
				{
						label.text = text.ToUpper();
						// The collider is resized to the new text and enabled, so the panel takes
						// clicks only while open; Close disables it again.
						GetComponent<UIWidget>().ResizeCollider();
						gameObject.GetComponent<Collider2D>().enabled = true;
						GetComponent<TweenAlpha>().Play ();
						timer = 0;
						isOpen = true;
				}

				public void Close ()
				{
						gameObject.GetComponent<Collider2D>().enabled = false;
						GetComponent<TweenAlpha>().PlayReverse ();
						isOpen = false;
				}


}
