/*
 * Serializable record pairing a structure category with its point-of-interest category, icon,
 * description, energy and coin values, and prerequisite structure categories.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DrasaNia
{
    [System.Serializable]
    public class StructureCategoryData
    {
        public string name;
        public StructureCategory structureCategory;
        public PointOfInterestCategory pointOfInterestCategory;
        public Sprite icon;
        public string description;
        public int energyValue;
        public int coinValue;
        public List<StructureCategory> prerequisitesStructures;
        public bool prerequisitesAnd;
    }
}
