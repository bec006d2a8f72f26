/*
 * Serializable record pairing a point-of-interest category with its icon, text, energy and coin
 * values.
 */
using UnityEngine;

namespace DrasaNia
{
    /// <summary>
    /// Lets Unity's serializer store and edit instances held in serialized fields.
    /// </summary>
    [System.Serializable]
    public class POICategoryData
    {
        public string name;
        public PointOfInterestCategory category;
        public Sprite icon;
        public string description;
        public int energyValue;
        public int coinValue;
    }
}
