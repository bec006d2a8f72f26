/*
 * A serializable pair of a vertex position and its ID; ToString prints only the position.
 */
using UnityEngine;

namespace DrasaNia
{
    [System.Serializable]
    public class PolygonData
    {
        public Vector3 vertexPos;
        public int vertexID;

        public override string ToString()
        {
            return vertexPos.ToString();
        }
    }
}
