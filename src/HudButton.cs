/*
 * Turns mouse press and release on a 2D-collider object into lists of EventDelegate callbacks.
 * Each frame it copies the press and online state into animator flags. isEnable gates both mouse
 * handlers.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider2D), typeof(Animator))]
public class HudButton : MonoBehaviour {
	private Animator anim;
	public bool clicked;
	public bool isEnable;
    public bool goOnline;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onReleased = new List<EventDelegate>();
    public List<EventDelegate> CustomAction = new List<EventDelegate>();
	// Use this for initialization
	void Start () {
        anim = GetComponent<Animator>();
	}

    public void GoOnline()
    {
        goOnline = true;
    }

    public void GoOffline()
    {
        goOnline = false;
    }

	void OnMouseDown() {
        if (!isEnable) { return; }
		Debug.Log ("is pressed: " + name);
		// clicked stops onClick from firing again before a release, and OnMouseUp runs onReleased
		// only after a recorded press.
		if (!clicked) {
			foreach(EventDelegate call in onClick){
				call.Execute();
			}
			clicked = true;
		}
	}

	void OnMouseUp () {
        if (!isEnable) { return; }
		if (clicked){
			foreach(EventDelegate call in onReleased){
				call.Execute();
			}
			clicked = false;
		}
	}

    /// <summary>
    /// CustomAction runs regardless of isEnable or clicked.
    /// </summary>
    public void ExecuteCustom()
    {
        foreach (EventDelegate call in CustomAction)
        {
            call.Execute();
        }
    }

	void OnMouseDrag () {
	}

	void OnMouseExit () {
	}

    public void EnableMe()
    {
        isEnable = true;
    }

    public void DisableMe()
    {
        isEnable = false;
    }

    // Update is called once per frame
    void Update () {
        // anim is assigned in Start, so Update does nothing until then or while the animator is
        // disabled.
        if (anim == null || anim.enabled == false) { return; }
	    anim.SetBool("IsOnline", goOnline);
        anim.SetBool("IsPressed", clicked);
	}
}
