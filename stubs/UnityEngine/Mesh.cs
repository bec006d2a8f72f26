// Stand-in for Unity's Mesh, MeshFilter, AudioSource and Tooltip: a mesh holds its vertices,
// triangles, UVs and colours (nothing is drawn); an audio source plays nothing and prints when
// it starts and stops.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int vertexCount
        {
            get { return vertices.Length; }
        }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            colors = new Color[0];
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = inVertices.ToArray();
        }

        public void SetTriangles(List<int> inTriangles, int submesh)
        {
            triangles = inTriangles.ToArray();
        }

        /// <summary>Normals and bounds serve drawing, which the stand-in does not do.</summary>
        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
        }

        public void UploadMeshData(bool markNoLongerReadable)
        {
        }

        public void Optimize()
        {
        }
    }

    public class MeshFilter : Component
    {
        Mesh own;

        public Mesh sharedMesh { get; set; }

        /// <summary>The object's own mesh: a copy of the shared one the first time it is read.</summary>
        public Mesh mesh
        {
            get
            {
                if (own == null)
                {
                    own = sharedMesh == null ? new Mesh() : new Mesh { vertices = sharedMesh.vertices.ToArray(), triangles = sharedMesh.triangles.ToArray(), uv = sharedMesh.uv.ToArray(), colors = sharedMesh.colors.ToArray() };
                    sharedMesh = own;
                }
                return own;
            }
            set { own = sharedMesh = value; }
        }
    }

    /// <summary>A sound player: plays nothing, prints when it starts and stops.</summary>
    public class AudioSource : Behaviour
    {
        public void Play()
        {
            Debug.Log("[audio] " + name + " plays");
        }

        public void Stop()
        {
            Debug.Log("[audio] " + name + " stops");
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class TooltipAttribute : System.Attribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }
}
