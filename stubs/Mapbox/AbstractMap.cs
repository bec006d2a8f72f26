// Stand-in for the Mapbox SDK for Unity (a renderer and tile server, not rebuilt):
// Mapbox.Unity.Map, the map component. It keeps a centre and a zoom and does the real Web
// Mercator math between latitude/longitude and its world space (the x/z plane of its Root, x east,
// z north, one unit a ground metre at the centre's latitude); it draws nothing and fetches
// nothing. Its tiles are the centre tile and the ring around it: the tile provider announces them
// in the frame after Initialize and the visualizer is Finished in the frame after that.
using System;
using System.Collections.Generic;
using Mapbox.Map;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Unity.Map
{
    public enum ModuleState
    {
        Initialized,
        Working,
        Finished
    }

    /// <summary>What builds the map's tiles; here only whether it is busy.</summary>
    public class AbstractMapVisualizer
    {
        public ModuleState State { get; internal set; }
    }

    /// <summary>Decides which tiles the map shows and announces each new one.</summary>
    public class AbstractTileProvider
    {
        public event Action<UnwrappedTileId> OnTileAdded;

        internal void AddTile(UnwrappedTileId tileId)
        {
            if (OnTileAdded != null)
                OnTileAdded(tileId);
        }
    }

    public class AbstractMap : MonoBehaviour
    {
        /// <summary>The zoom a map starts at when it centres itself on the device.</summary>
        const int DefaultZoom = 16;

        /// <summary>How many tiles the map shows on each side of the centre tile.</summary>
        const int TileRange = 1;

        [NonSerialized]
        public AbstractTileProvider _tileProvider = new AbstractTileProvider();

        [NonSerialized]
        public AbstractMapVisualizer _mapVisualizer = new AbstractMapVisualizer();

        bool initialized;
        Vector2d centerLatitudeLongitude;
        Vector2d centerMercator;
        float worldRelativeScale = 1f;
        float zoom = DefaultZoom;
        int initialZoom = DefaultZoom;
        readonly HashSet<UnwrappedTileId> tiles = new HashSet<UnwrappedTileId>();
        readonly List<UnwrappedTileId> toAdd = new List<UnwrappedTileId>();
        bool loading;

        /// <summary>The centre as (latitude, longitude); 0, 0 until the map is initialized.</summary>
        public Vector2d CenterLatitudeLongitude
        {
            get { return centerLatitudeLongitude; }
        }

        /// <summary>The centre in Web Mercator metres, the reference point of world positions.</summary>
        public Vector2d CenterMercator
        {
            get { return centerMercator; }
        }

        /// <summary>World units per Web Mercator metre: cos(centre latitude), so a unit is a ground metre at the centre.</summary>
        public float WorldRelativeScale
        {
            get { return worldRelativeScale; }
        }

        public float Zoom
        {
            get { return zoom; }
        }

        public int AbsoluteZoom
        {
            get { return (int)Math.Floor(zoom); }
        }

        /// <summary>The zoom of the first Initialize.</summary>
        public int InitialZoom
        {
            get { return initialZoom; }
        }

        /// <summary>The transform the world positions are relative to: the map's own.</summary>
        public Transform Root
        {
            get { return transform; }
        }

        /// <summary>Centres the map on a (latitude, longitude) point at a zoom and asks for the tiles around it.</summary>
        public void Initialize(Vector2d latLon, int zoom)
        {
            if (!initialized)
                initialZoom = zoom;
            initialized = true;
            this.zoom = zoom;
            centerLatitudeLongitude = latLon;
            centerMercator = Conversions.LatLonToMeters(latLon);
            worldRelativeScale = (float)Math.Cos(Math.Max(-Conversions.MaxLatitude, Math.Min(Conversions.MaxLatitude, latLon.x)) * Math.PI / 180.0);

            Vector2d center = Conversions.LatitudeLongitudeToTileId(latLon.x, latLon.y, zoom);
            HashSet<UnwrappedTileId> cover = new HashSet<UnwrappedTileId>();
            for (int dx = -TileRange; dx <= TileRange; dx++)
            {
                for (int dy = -TileRange; dy <= TileRange; dy++)
                    cover.Add(new UnwrappedTileId(zoom, (int)center.x + dx, (int)center.y + dy));
            }
            tiles.IntersectWith(cover);
            toAdd.RemoveAll(t => !cover.Contains(t));
            foreach (UnwrappedTileId tileId in cover)
            {
                if (tiles.Add(tileId))
                    toAdd.Add(tileId);
            }
            if (toAdd.Count > 0)
                _mapVisualizer.State = ModuleState.Working;
        }

        /// <summary>A (latitude, longitude) point as a world position on the map's plane.</summary>
        public Vector3 GeoToWorldPosition(Vector2d latitudeLongitude)
        {
            Vector3 local = latitudeLongitude.GeoToWorldPosition(centerMercator, worldRelativeScale).ToVector3xz();
            return Root.position + Root.rotation * local;
        }

        void Start()
        {
            InitializeAtDevice();
        }

        /// <summary>
        /// An uninitialized map centres itself on the device once the location service runs. New
        /// tiles are announced a frame after they are asked for, and loaded a frame later.
        /// </summary>
        void Update()
        {
            InitializeAtDevice();
            if (toAdd.Count > 0)
            {
                List<UnwrappedTileId> added = new List<UnwrappedTileId>(toAdd);
                toAdd.Clear();
                loading = true;
                foreach (UnwrappedTileId tileId in added)
                    _tileProvider.AddTile(tileId);
            }
            else if (loading)
            {
                loading = false;
                _mapVisualizer.State = ModuleState.Finished;
            }
        }

        void InitializeAtDevice()
        {
            if (initialized || Input.location.status != LocationServiceStatus.Running)
                return;
            LocationInfo fix = Input.location.lastData;
            Initialize(new Vector2d(fix.latitude, fix.longitude), DefaultZoom);
        }
    }
}
