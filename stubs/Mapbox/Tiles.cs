// Stand-in for the Mapbox SDK for Unity (a renderer and tile server, not rebuilt): Mapbox.Map,
// the slippy-map tiles and the raster Map that loads the tiles covering a latitude/longitude box.
// No network: a requested tile turns Loading at once and Loaded at the start of the next frame,
// its Data a blank raster image (black JPEG, 256 px square, 512 px for retina). Observers hear
// every state change on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Mapbox.Unity;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Map
{
    /// <summary>A tile's zoom and place in the 2^Z × 2^Z grid (x east from 180° W, y south from the top).</summary>
    public struct CanonicalTileId : IEquatable<CanonicalTileId>
    {
        public readonly int Z;
        public readonly int X;
        public readonly int Y;

        public CanonicalTileId(int z, int x, int y)
        {
            Z = z;
            X = x;
            Y = y;
        }

        public bool Equals(CanonicalTileId other)
        {
            return Z == other.Z && X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is CanonicalTileId other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Z, X, Y);
        }

        /// <summary>"Z/X/Y", e.g. "17/68812/47150".</summary>
        public override string ToString()
        {
            return Z + "/" + X + "/" + Y;
        }
    }

    /// <summary>A tile id as a map's tile provider hands it out.</summary>
    public struct UnwrappedTileId
    {
        public readonly int Z;
        public readonly int X;
        public readonly int Y;

        public UnwrappedTileId(int z, int x, int y)
        {
            Z = z;
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return Z + "/" + X + "/" + Y;
        }
    }

    /// <summary>The tiles of one zoom that cover a latitude/longitude box.</summary>
    public static class TileCover
    {
        public static HashSet<CanonicalTileId> Get(Vector2dBounds bounds, int zoom)
        {
            Vector2d sw = Conversions.LatitudeLongitudeToTileId(bounds.SouthWest.x, bounds.SouthWest.y, zoom);
            Vector2d ne = Conversions.LatitudeLongitudeToTileId(bounds.NorthEast.x, bounds.NorthEast.y, zoom);
            HashSet<CanonicalTileId> cover = new HashSet<CanonicalTileId>();
            for (int x = (int)sw.x; x <= (int)ne.x; x++)
            {
                for (int y = (int)ne.y; y <= (int)sw.y; y++)
                    cover.Add(new CanonicalTileId(zoom, x, y));
            }
            return cover;
        }
    }

    public abstract class Tile
    {
        public enum State
        {
            New,
            Loading,
            Loaded,
            Canceled
        }

        public CanonicalTileId Id { get; private set; }

        public State CurrentState { get; private set; }

        /// <summary>No network, so no request fails.</summary>
        public bool HasError
        {
            get { return false; }
        }

        public string ExceptionsAsString
        {
            get { return ""; }
        }

        internal void Request(CanonicalTileId id)
        {
            Id = id;
            CurrentState = State.Loading;
        }

        internal void Complete()
        {
            SetBlankData();
            CurrentState = State.Loaded;
        }

        internal void Cancel()
        {
            CurrentState = State.Canceled;
        }

        internal abstract void SetBlankData();
    }

    public class RasterTile : Tile
    {
        static readonly Dictionary<int, byte[]> blank = new Dictionary<int, byte[]>();

        /// <summary>The tile's image file (PNG or JPEG bytes, as Texture2D.LoadImage reads them).</summary>
        public byte[] Data { get; private set; }

        internal virtual int Size
        {
            get { return 256; }
        }

        internal override void SetBlankData()
        {
            if (!blank.TryGetValue(Size, out byte[] image))
            {
                image = new Texture2D(Size, Size).EncodeToJPG();
                blank[Size] = image;
            }
            Data = image;
        }
    }

    /// <summary>A raster tile at twice the pixels (512 px square).</summary>
    public class RetinaRasterTile : RasterTile
    {
        internal override int Size
        {
            get { return 512; }
        }
    }

    /// <summary>
    /// Keeps the tiles covering Vector2dBounds at Zoom: Update requests the ones newly in the
    /// cover and cancels the ones out of it, telling the observers of each change.
    /// </summary>
    public class Map<T> where T : Tile, new()
    {
        readonly Dictionary<CanonicalTileId, T> tiles = new Dictionary<CanonicalTileId, T>();
        readonly List<Mapbox.Utils.IObserver<T>> observers = new List<Mapbox.Utils.IObserver<T>>();

        /// <summary>The file source is where tiles would be fetched; the stand-in makes them itself.</summary>
        public Map(MapboxAccess fileSource)
        {
        }

        public Vector2dBounds Vector2dBounds { get; set; }

        /// <summary>The style the tiles would be drawn in; the blank rasters don't depend on it.</summary>
        public string MapId { get; set; }

        public int Zoom { get; set; }

        public Vector2d Center { get; set; }

        /// <summary>The tiles of the current cover, in any state.</summary>
        public ICollection<T> Tiles
        {
            get { return tiles.Values; }
        }

        public void Subscribe(Mapbox.Utils.IObserver<T> observer)
        {
            if (!observers.Contains(observer))
                observers.Add(observer);
        }

        public void Update()
        {
            HashSet<CanonicalTileId> cover = TileCover.Get(Vector2dBounds, Zoom);
            foreach (KeyValuePair<CanonicalTileId, T> old in tiles.Where(t => !cover.Contains(t.Key)).ToList())
            {
                tiles.Remove(old.Key);
                old.Value.Cancel();
                Notify(old.Value);
            }
            foreach (CanonicalTileId id in cover.Where(c => !tiles.ContainsKey(c)).ToList())
            {
                T tile = new T();
                tile.Request(id);
                tiles[id] = tile;
                Notify(tile);
                Engine.Post(() => Finish(tile));
            }
        }

        void Finish(T tile)
        {
            if (tile.CurrentState != Tile.State.Loading || !tiles.TryGetValue(tile.Id, out T current) || current != tile)
                return;
            tile.Complete();
            Notify(tile);
        }

        void Notify(T tile)
        {
            foreach (Mapbox.Utils.IObserver<T> observer in observers.ToList())
                observer.OnNext(tile);
        }
    }
}
