// Stand-in for the Gamelogic Grids library: the grid and grid point interfaces the scripts
// implement, and RectPoint, a point of a rectangular grid with its eight neighbour directions.
using System.Collections;
using System.Collections.Generic;

namespace Gamelogic.Grids
{
    public interface IGridPoint
    {
    }

    public interface IGridPoint<TPoint> : IGridPoint
    {
    }

    public interface IGrid<TPoint> : IEnumerable<TPoint>
    {
        object this[TPoint point] { get; set; }
        IEnumerable Values { get; }
    }

    public interface IGrid<TCell, TPoint> : IGrid<TPoint>
    {
    }

    public struct RectPoint
    {
        public static readonly RectPoint East = new RectPoint(1, 0);
        public static readonly RectPoint NorthEast = new RectPoint(1, 1);
        public static readonly RectPoint North = new RectPoint(0, 1);
        public static readonly RectPoint NorthWest = new RectPoint(-1, 1);
        public static readonly RectPoint West = new RectPoint(-1, 0);
        public static readonly RectPoint SouthWest = new RectPoint(-1, -1);
        public static readonly RectPoint South = new RectPoint(0, -1);
        public static readonly RectPoint SouthEast = new RectPoint(1, -1);

        public RectPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }
        public int Y { get; }

        public static RectPoint operator +(RectPoint a, RectPoint b)
        {
            return new RectPoint(a.X + b.X, a.Y + b.Y);
        }
    }
}
