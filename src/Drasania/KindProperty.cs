/*
 * Inspector-serializable group that gives features whose kind appears in kinds their own material
 * and width, overriding the layer's defaults.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrasaNia
{
    [System.Serializable]
    public class KindProperties
    {
        public string name;
        public List<string> kinds;
        public Material material;
        public float width;
    }
    [System.Serializable]
    public class KindPropertiesList : Gamelogic.Extensions.InspectorList<KindProperties> { }
}
