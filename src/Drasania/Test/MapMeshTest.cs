/*
 * A test component that, on Start, makes one call to WWWManager.GetPolygonData.
 */
using UnityEngine;
using DrasaNia;

namespace DrasaNia.Test
{
    public class MapMeshTest : GameBehaviour
    {
        // Use this for initialization
        public void Start()
        {
            WWWManager.GetPolygonData();
        }
    }
}
