/*
 * Represents one map tile as a GameObject with four child objects, one per feature type, and
 * generated meshes are parented under those children. Create builds the tile object and attaches
 * this component, and its Awake makes the children and records them in subRoots. The indexer and
 * the four properties then return those children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrasaNia
{
    public class MapMeshTile : MonoBehaviour
    {
        private Dictionary<FeatureType, GameObject> subRoots; 
        private GameObject building;
        private GameObject landuse;
        private GameObject water;
        private GameObject road;

        public void Awake()
        {
            subRoots = new Dictionary<FeatureType, GameObject>();
            building = AddLayer(FeatureType.Building);
            landuse = AddLayer(FeatureType.Landuse);
            water = AddLayer(FeatureType.Water);
            road = AddLayer(FeatureType.Road);
        }

        /// <summary>
        /// Only the four types added in Awake are keys, so any other FeatureType throws
        /// KeyNotFoundException.
        /// </summary>
        public GameObject this[FeatureType layerName]
        {
            get { return subRoots[layerName]; }
        }

        public GameObject Building
        {
            get { return building; }
        }

        public GameObject Landuse
        {
            get { return landuse; }
        }

        public GameObject Water
        {
            get { return water; }
        }

        public GameObject Road
        {
            get { return road; }
        }

        private GameObject AddLayer(FeatureType layerName)
        {
            var layer = new GameObject(layerName.ToString());
            subRoots.Add(layerName, layer);
            layer.transform.SetParent(transform);
            return layer;
        }

        /// <summary>
        /// AddComponent runs Awake at once on an active object, so the layer children already exist
        /// when the tile is parented and returned.
        /// </summary>
        public static MapMeshTile Create(string tileKey,Transform parent)
        {
            GameObject  Tile = new GameObject(tileKey);
            var tileComponent = Tile.AddComponent<MapMeshTile>();
            Tile.transform.SetParent(parent);
            return tileComponent;
        }
       
    }
}
