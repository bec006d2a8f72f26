/*
 * Debug GUI that draws one button per object; a press sends its Shootable a hit with no shooter
 * and an empty raycast hit.
 */
using UnityEngine;

[RequireComponent(typeof(Shootable))]
public class ShootableTest : MonoBehaviour {
					
	void OnGUI()
	{
		if(GUILayout.Button("Hit "+ gameObject.name)) //Test button
		{
            GetComponent<Shootable>().OnHitHandler(new ShootData(null, GetComponent<Shootable>(), new RaycastHit()));
		}
	}
}
