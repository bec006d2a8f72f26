/*
 * A mouse-driven button on a 2D collider. While isEnable is set, a press fires every onClick
 * delegate once and marks clicked. The first of mouse up, a drag away from the press point or
 * leaving the collider then fires every onReleased delegate once and clears clicked. Update passes
 * IsSelected, Change and speedAppearance to the Animator each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Animator))]
public class UiBtn : MonoBehaviour {

	private Animator anim;
	private Vector3 pressPosition;

	//Used to call the functions
	public bool clicked = false;
	/// <summary>
	/// Starts false, so the button ignores the mouse until EnableMe is called.
	/// </summary>
	public bool isEnable = false;

	public bool IsSelected = false;
	public bool Change = false;
	public Image Fighter;
	public Image Selected;
	public Image Highlight;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onReleased = new List<EventDelegate>();

	public float speedAppearance = 1;



	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
	}




	void OnMouseDown(){
		if(!isEnable)
			return;
		if(!clicked){
			
			Debug.LogWarning("btn "+ this.gameObject.name);
			clicked = true;
			pressPosition = Input.mousePosition;
			foreach(EventDelegate once in onClick){
				once.Execute();
			}
		}
	}
	void OnMouseUp(){
		if(!isEnable)
			return;
		if(clicked){
			clicked = false;

			foreach(EventDelegate onceup in onReleased)
			{
				onceup.Execute();
			}
		}
	}

	void OnMouseDrag ()
	{
		if(!isEnable)
			return;
		// Any change of mouse position, even one pixel, counts as a release, so the later mouse up
		// fires nothing.
		if(clicked && Input.mousePosition != pressPosition){
			clicked = false;

			foreach(EventDelegate onceup in onReleased)
			{
				onceup.Execute();
			}
		}
	}
	void OnMouseExit ()
	{
		if(!isEnable)
			return;
		if(clicked){
			clicked = false;

			foreach(EventDelegate onceup in onReleased)
			{
				onceup.Execute();
			}
		}
	}


	public void EnableMe(){
		isEnable = true;
	}

	public void DisableMe(){
		isEnable = false;
	}

	public void AskChange() {
		if (!ClassSelectionManager.AskForChange) {
			ClassSelectionManager.AskForChange = true;
		}
		
	}

	// Update is called once per frame
	void Update () {

		if(anim == null)
			return;
		anim.SetBool("Selected", IsSelected);
		anim.SetBool("Change", Change);
		anim.SetFloat("SpeedAnim",speedAppearance);


	}
}
