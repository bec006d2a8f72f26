/*
 * A Unity asset type that holds a list of FeatureData entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrasaNia
{
    public class SaveableFeatureData : ScriptableObject
    {
        public List<FeatureData> data;
    }
}
