using UnityEngine;

/// <summary>
/// This runs in edit mode too, so the hidden quads are also created and updated in the editor.
/// </summary>
[ExecuteInEditMode]
public class LaserBeam : MonoBehaviour
{

	//pan speed for textures
	public Vector2 smokePanSpeed;
	public Vector2 burnPanSpeed;

	//lenght of the laser beam
	public float lenght;

	//cache a reference to the line renderer component
	private LineRenderer m_LineRenderer;

	/// <summary>
	/// The component is looked up lazily, so calls made in edit mode find it without an earlier
	/// caching step.
	/// </summary>
	private LineRenderer lineRenderer{
		get{ 
			if (m_LineRenderer == null) {
				m_LineRenderer = GetComponent<LineRenderer> ();
			}
			return m_LineRenderer;
		}
	}

	//the hidden burn quad where the laser hit the camera near clip plane
	public GameObject burnSplatQuadPrefab;
	private GameObject m_burnSplatQuad;

	/// <summary>
	/// The quad is created on first access. HideAndDontSave keeps it out of the hierarchy and saved
	/// scenes, and Unity does not unload it with the scene, so it must be destroyed explicitly.
	/// </summary>
	private GameObject burnSplatQuad{
		get{ 
			if (m_burnSplatQuad == null) {
				//instantiate the prefab
				m_burnSplatQuad = GameObject.Instantiate (burnSplatQuadPrefab)as GameObject;
				//hide the game the object
				m_burnSplatQuad.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_burnSplatQuad;
		}
	}

	private GameObject m_startFlareQuad;

	/// <summary>
	/// This reuses the burn splat prefab, which must carry a TweenScale. Its tween range is
	/// multiplied by 10 to enlarge the flare.
	/// </summary>
	private GameObject startFlareQuad{
		get{
			if (m_startFlareQuad == null) {
				//instantiate the prefab
				m_startFlareQuad = GameObject.Instantiate (burnSplatQuadPrefab)as GameObject;
				//set the size of the flare
				m_startFlareQuad.GetComponent<TweenScale> ().from *= 10;
				m_startFlareQuad.GetComponent<TweenScale> ().to *= 10;
				//hide the game the object
				m_startFlareQuad.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_startFlareQuad;
		}
	}

	//variable to componece the texture offset
	Vector2 lastSmokePan = Vector2.zero;
	Vector2 lastBurnPan = Vector2.zero;

	//main camera Near Clip Plane because it changes depending of the platform
	private Vector4 mainCamNearClipPlane{
		// Only w is read below. It is the plane offset d in dot(forward, p) + d = 0.
		get{
			Vector3 normal = Camera.main.transform.forward;
			Vector3 pos = Camera.main.transform.position + Camera.main.transform.forward * Camera.main.nearClipPlane;
			return new Vector4 (pos.x, pos.y, pos.z, -Vector3.Dot (pos, normal));
		}
	}

	//the intersection point of the laser with the near clip plane
	private Vector3 rayIntersectionCameraNearClipPlane{
		get{ 
			//if the ray is parallel to the plane dont draw the burn splat
			float dot = Vector3.Dot (Camera.main.transform.forward, transform.forward);
			Vector4 ncP = mainCamNearClipPlane;
			if (dot != 0) {
				//Ray-plane intersection https://en.wikipedia.org/wiki/Line%E2%80%93plane_intersection
				float t = -(Vector3.Dot (transform.position, Camera.main.transform.forward) + ncP.w) / dot;
				Vector3 intersectionPoint = transform.position + transform.forward * t;

				//check is the intersection point is whithin the camera near clip plane
				Vector3 pos = Camera.main.transform.position + Camera.main.transform.forward * Camera.main.nearClipPlane;
				float h = 2 * Camera.main.nearClipPlane / Mathf.Tan (Camera.main.fieldOfView * Mathf.PI / 360);
				float w = Camera.main.aspect * h;
				// The Vector3 converts to a Vector4 with w = 0, so only rotation and scale apply.
				// That suits an offset already measured from pos.
				Vector3 pointLocalSpace = Camera.main.transform.worldToLocalMatrix * (intersectionPoint - pos);
				//if the the point is outside the camera near clip plane return Vector3.positiveInfinity
				if (pointLocalSpace.y > h / 2 || pointLocalSpace.y < -h / 2 || pointLocalSpace.x > w / 2 || pointLocalSpace.x < -w / 2) {
					// Infinity in every component is the "no splat" value tested in
					// OnWillRenderObject.
					return new Vector3 (float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				} 
				//if the the point is whitin the camera near clip plane return the intersection point
				else {
					return intersectionPoint;
				}

			} else {
				return new Vector3 (float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			}
		}
	}

	//when the object is render set the UVs of the lineRenderer and the position of the burn splat
	void OnWillRenderObject ()
	{
		//do it because the camera can change the placement at runtime
		lineRenderer.SetPositions (new Vector3[] {
			Vector3.
			zero,
			Vector3.forward * lenght
		});

		//update the pan of the laser texture
		lastSmokePan += smokePanSpeed * Time.deltaTime;
		// OnWillRenderObject runs once for each camera that renders this object, so with two
		// cameras the pan advances twice per frame.
		lastBurnPan += burnPanSpeed * Time.deltaTime;
		// Offsets past 1 step back by one. The textures repeat every unit, so this keeps the
		// floats small without a visible jump. Negative speeds are not wrapped.
		if (lastSmokePan.x > 1) {
			lastSmokePan.x--;
		}
		if (lastSmokePan.y > 1) {
			lastSmokePan.y--;
		}
		if (lastBurnPan.x > 1) {
			lastBurnPan.x -= 1;
		}
		if (lastBurnPan.y > 1) {
			lastBurnPan.y--;
		}
		if (lastBurnPan.x > 1) {
			lastBurnPan.x -= 1;
		}

		lineRenderer.material.SetTextureOffset ("_SmokeTex", lastSmokePan);
		lineRenderer.material.SetTextureOffset ("_BurnTex", lastBurnPan);
		// The U scale equals the beam length, so the textures tile once per unit. A length of 5
		// repeats them 5 times.
		lineRenderer.material.SetTextureScale ("_SmokeTex", new Vector2 (lenght, 1));
		lineRenderer.material.SetTextureScale ("_BurnTex", new Vector2 (lenght, 1));


		startFlareQuad.SetActive (true);
		startFlareQuad.transform.position = transform.position;
		startFlareQuad.transform.rotation = transform.rotation;

		//update the position of the burn quad
		Vector3 rICNCP = rayIntersectionCameraNearClipPlane;
		if (!float.IsPositiveInfinity (rICNCP.x)) {
			burnSplatQuad.SetActive (true);
			burnSplatQuad.transform.position = rICNCP;
			burnSplatQuad.transform.rotation = Camera.main.transform.rotation;
		} else {
			burnSplatQuad.SetActive (false);
		}
			
	}

	//destroy the burn quad
	void OnDestroy ()
	{
		if (m_burnSplatQuad != null) {
			Destroy (m_burnSplatQuad.gameObject);
		}
		if (m_startFlareQuad != null) {
			Destroy (m_startFlareQuad);
		}
	}

	//hide the burn splat when the laser is disabled
	void OnDisable ()
	{
		startFlareQuad.gameObject.SetActive (false);
		burnSplatQuad.SetActive (false);
	}
}
