/*
 * Drops an object onto the map surface: Start shifts it by delta, then a coroutine casts a ray up
 * and down each frame until either hits a collider within delta's length plus 100 units, and moves
 * the object to the hit point.
 */
using UnityEngine;
using System.Collections;
using Mapbox.Unity.Map;
using System.Collections.Generic;

namespace Drasania.Map {
	public class placeOnMapSurface : MonoBehaviour {

		public Camera cam;
		public Vector3 delta;

		Mapbox.Unity.Map.AbstractMap map;

		// Use this for initialization
		void Start() {
			transform.position += delta;
			StartCoroutine(placeOnMap());
		}

		IEnumerator placeOnMap() {

			Ray rayUp = new Ray(transform.position, Vector3.up);
			Ray rayDown = new Ray(transform.position, Vector3.down);

			RaycastHit hit;
			// Both rays are built once before the loop, so the search keeps starting from the
			// shifted position.
			while(!Physics.Raycast(rayUp, out hit, delta.magnitude + 100) && !Physics.Raycast(rayDown, out hit, delta.magnitude + 100)) {
				Debug.DrawRay(transform.position, Vector3.up * 10);
				Debug.DrawRay(transform.position, Vector3.down * 10);
				yield return null;
			}

			transform.position = hit.point;
		}


		IEnumerator checkForCamera() {
			while(cam == null) {
				yield return new WaitForSeconds(0.25f);
				GameObject obj = GameObject.FindGameObjectWithTag("MapCamera");
				if(obj != null) {
					cam = obj.GetComponent<Camera>();
				}
			}
			map = FindObjectOfType<AbstractMap>();
			yield return StartCoroutine(placeOnMap());
		}
	}
}
