using UnityEngine;

public class SetVertexColors : MonoBehaviour {

    public Color color;

    public bool dontHineritColorFromParent;

	// Use this for initialization
	public void Start () {
        UpdateColors();
	}

    /// <summary>
    /// Overwrites every vertex colour with the single colour field.
    /// </summary>
    public void UpdateColors()
    {
        // get the mesh
        var meshFilter = GetComponent<MeshFilter>();

        // create the array for mesh colors
        var meshColors = new Color[meshFilter.mesh.vertexCount];

        for (int i = 0; i < meshColors.Length; ++i)
        {
            meshColors[i] = color;
        }

        // Reading meshFilter.mesh gives this object its own mesh instance, so other users of the
        // shared mesh keep their colours.
        meshFilter.mesh.colors = meshColors;
    }
}
