/*
 * Per-layer inspector settings: a default material, strip width, vertical offset, root object and
 * kind-specific overrides.
 */
using UnityEngine;

namespace DrasaNia
{
    [System.Serializable]
    public class LayerProperties
    {
        public Material material;
        public float offset;
        public float width;
        public GameObject root;
        public KindPropertiesList kindGroups;
    }
}
