/*
 * Adapts a dictionary keyed by strings to the Gamelogic grid interface, so areas are stored and
 * looked up by string IDs. StringPoint wraps a string and converts implicitly in both directions.
 * DictionaryGrid holds one Area per point, and each Area starts with a RaidData marked as not
 * raided. Neighbour, distance, cloning, large-set and storage queries all throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DrasaNia;
using Gamelogic.Grids;

public struct StringPoint : IGridPoint, IGridPoint<StringPoint>, IEquatable<StringPoint>
{
    private readonly string id;

    public StringPoint(string id)
    {
        this.id = id;
    }

    /// <summary>
    /// Points are equal when their wrapped strings are equal, and two points that both wrap null
    /// are equal.
    /// </summary>
    public bool Equals(StringPoint other)
    {
        return id == other.id;
    }

    public int DistanceFrom(StringPoint other)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Each point forms a single splice, at index 0 with a count of 1.
    /// </summary>
    public int SpliceIndex
    {
        get { return 0; }
    }

    public int SpliceCount
    {
        get { return 1; }
    }

    public override string ToString()
    {
        return id;
    }

    public static implicit operator StringPoint(string id)
    {
        return new StringPoint(id);
    }

    public static implicit operator string(StringPoint point)
    {
        return point.id;
    } 
}

public class StringPointComparer : IEqualityComparer<StringPoint>
{
    #region IEqualityComparer implementation

    public bool Equals(StringPoint x, StringPoint y)
    {
        return x.ToString().Equals(y.ToString());
    }

    /// <summary>
    /// Uses StringPoint's own hash code, which the struct does not override.
    /// </summary>
    public int GetHashCode(StringPoint obj)
    {
        return obj.GetHashCode();
    }

    #endregion
}

public class DictionaryGrid : IGrid<Area, StringPoint>
{
    private readonly Dictionary<StringPoint, Area> cells;

    public DictionaryGrid(IEnumerable<StringPoint> points)
    {
        // The comparer matches keys by their wrapped string.
        cells = new Dictionary<StringPoint, Area>(new StringPointComparer());

        foreach (var point in points)
        {
            // A duplicate ID overwrites the earlier entry instead of throwing, so each distinct ID
            // ends up with one fresh Area.
            cells[point] = new Area {raidData = new RaidData {isBeingRaided = false}};
        }
    }

    #region IEnumerable implementation

    System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #region IGrid implementation

    /// <summary>
    /// The non-generic setter casts the value to Area, so a value of any other type throws
    /// InvalidCastException.
    /// </summary>
    object IGrid<StringPoint>.this[StringPoint point]
    {
        get { return this[point]; }
        set { this[point] = (Area) value; }
    }

    System.Collections.IEnumerable IGrid<StringPoint>.Values
    {
        get { return Values; }
    }

    #endregion

    public bool Contains(StringPoint point)
    {
        return cells.ContainsKey(point);
    }

    #region IEnumerable implementation

    /// <summary>
    /// Enumerates the keys, which are the points; the areas are available through Values.
    /// </summary>
    public IEnumerator<StringPoint> GetEnumerator()
    {
        return cells.Keys.GetEnumerator();
    }

    #endregion

    /// <summary>
    /// A missing point logs an error and returns null instead of throwing, so callers must check
    /// the result. The setter adds a new entry or replaces an existing one.
    /// </summary>
    public Area this[StringPoint point]
    {
        get
        {
            if (cells.ContainsKey(point))
                return cells[point];
            else
            {
                DrasaNia.Console.LogError(DrasaNia.ConsoleMessageType.Game, "The point does not exist in the dictionary " + (string)point);
                return null;
            }
        }
        set { cells[point] = value;}
    }

    #region IGrid implementation

    public IEnumerable<StringPoint> GetAllNeighbors(StringPoint point)
    {
        throw new NotSupportedException();
    }

    public IGrid<TNewCell, StringPoint> CloneStructure<TNewCell>()
    {
        throw new NotSupportedException();
    }

    public IEnumerable<StringPoint> GetLargeSet(int n)
    {
        throw new NotSupportedException();
    }

    public IEnumerable<StringPoint> GetStoragePoints()
    {
        throw new NotSupportedException();
    }

    public IEnumerable<Area> Values
    {
        get { return cells.Values; }
    }

    #endregion
}
