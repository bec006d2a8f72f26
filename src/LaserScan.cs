using UnityEngine;

[ExecuteInEditMode]
public class LaserScan : MonoBehaviour
{
	//lenght of the cone
	public float lenght;

	//with when teta = 0
	public float startWidth;

	//open teta angle
	public float tetaDegree;

	//with when teta != 0
	float endWidth {
		// Example: startWidth 1, lenght 10 and tetaDegree 45 give 1 + 2·10·tan 45° = 21.
		get {
			return startWidth + 2 * lenght * Mathf.Tan (tetaDegree * Mathf.PI / 180);
		}
	}

	//cache references to meshFilter and meshRenderer
	private MeshFilter m_MeshFilter;
	private MeshRenderer m_MeshRenderer;

	/// <summary>
	/// Assigning a new Mesh on first access gives this object its own mesh, so the vertex edits
	/// below leave shared mesh assets untouched.
	/// </summary>
	private MeshFilter meshFilter {
		get {
			if (m_MeshFilter == null) {
				m_MeshFilter = GetComponent<MeshFilter> ();
				m_MeshFilter.mesh = new Mesh ();
			}
			return m_MeshFilter;
		}
	}

	private MeshRenderer meshRenderer{
		get{ 
			if (m_MeshRenderer == null) {
				m_MeshRenderer = GetComponent<MeshRenderer> ();
			}
			return m_MeshRenderer;
		}
	}

	//set Camera.main to calculate de depth texture
	void Start ()
	{
		// This needs a camera tagged MainCamera, and it turns on the depth texture the effect
		// relies on.
		Camera.main.depthTextureMode = DepthTextureMode.Depth;
	}

	//update the vertices of the mesh and the mateial parameters
	void OnWillRenderObject ()
	{
		UpdateMesh ();
		// The material receives endWidth / startWidth, which is 21 in the example above.
		// startWidth must be nonzero.
		meshRenderer.material.SetFloat ("_EndByStart", endWidth / startWidth);
	}	

	//set Camera.main to calculate de depth texture
	void OnEnable ()
	{
		Camera.main.depthTextureMode = DepthTextureMode.Depth;
	}

	//set depthmode off when the laser scan is disabled
	void OnDisable ()
	{
		// Camera.main may already be gone during teardown. Setting None turns depth off for the
		// whole camera, not just for this effect.
		if (Camera.main) {
			Camera.main.depthTextureMode = DepthTextureMode.None;
		}
	}

	void OnDestroy ()
	{
		if (Camera.main) {
			Camera.main.depthTextureMode = DepthTextureMode.None;
		}
	}


	//do it because the camera can change the placement at runtime
	[ContextMenu ("Update Mesh")]
	void UpdateMesh ()
	{
		if (meshFilter.mesh == null) {
			meshFilter.mesh = new Mesh ();
		}

		// A trapezoid in the XY plane, with a base of startWidth at y = 0 and a top of endWidth at
		// y = lenght.
		meshFilter.sharedMesh.vertices = new Vector3[] {
			new Vector3 (-startWidth / 2, 0, 0),
			new Vector3 (startWidth / 2, 0, 0),
			new Vector3 (endWidth / 2, lenght, 0),
			new Vector3 (-endWidth / 2, lenght, 0)
		};
		// Both triangles wind clockwise, so the face shows when seen from the -Z side.
		meshFilter.sharedMesh.triangles = new int[] {
			0,
			2,
			1,
			3,
			2,
			0
		};
		// V runs from 0 at the base to 1 at the far end.
		meshFilter.sharedMesh.uv = new Vector2[] {
			new Vector2 (0, 0),
			new Vector2 (1, 0),
			new Vector2 (1, 1),
			new Vector2 (0, 1)
		};
	}
}
