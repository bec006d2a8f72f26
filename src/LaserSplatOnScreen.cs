using UnityEngine;

[ExecuteInEditMode]
public class LaserSplatOnScreen : MonoBehaviour
{
	//speed of the attenuation
	public float speed;

	//varible to keep track of the attenuation
	private float time;

	//chache reference to the meshRenderer
	private MeshRenderer m_MeshRenderer;

	private MeshRenderer meshRenderer{
		get{ 
			if (m_MeshRenderer == null) {
				m_MeshRenderer = GetComponent<MeshRenderer> ();
			}
			return m_MeshRenderer;
		}
	}

	//update the meterial parameters
	void OnWillRenderObject ()
	{
		// This grows without bound. It advances only when a camera renders the quad, once for each
		// such camera.
		time += Time.deltaTime * speed;
		meshRenderer.material.SetFloat ("_BurnAtlasSpriteIndex", time);
	}
	
}
