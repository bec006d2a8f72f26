/*
 * A component that holds inspector-set road data: points, width, material and vertices. Its Start
 * method has an empty body, so nothing is built from these fields here.
 */
using UnityEngine;
using Gamelogic;

namespace DrasaNia
{
    public class RoadTest : GLMonoBehaviour
    {
        public Vector3[] points;
        public float width;
        public Material material;
        public Vector3[] vertices;

        public void Start()
        {
        }
    }
}
