/*
 * Picks one of eight compass directions on the grid. It looks at the direction from a far position
 * back to the player, in the 2D projection given by To2DXZ, and places it in one of eight
 * 45-degree sectors. SortByDirection then rotates a fixed nearness order so that the chosen
 * direction comes first. AlgorithmTest logs the result for four unit-axis probes.
 */
using System.Collections.Generic;
using System.Linq;
using Gamelogic;
using Gamelogic.Grids;
using UnityEngine;

namespace DrasaNia
{
    public class TileAlgorithms
    {
        /// <summary>
        /// These are counterclockwise from East, so the array index equals the sector index that
        /// GetDirectionIndex returns.
        /// </summary>
        private static readonly RectPoint[] CardinalDirections = { RectPoint.East, RectPoint.NorthEast, RectPoint.North, RectPoint.NorthWest, RectPoint.West, RectPoint.SouthWest, RectPoint.South, RectPoint.SouthEast };
        /// <summary>
        /// The directions are ordered by angular distance from East, and at equal distance the
        /// counterclockwise one comes first.
        /// </summary>
        private static readonly RectPoint[] SortedDirections = { RectPoint.East, RectPoint.NorthEast, RectPoint.SouthEast, RectPoint.North, RectPoint.South, RectPoint.NorthWest, RectPoint.SouthWest, RectPoint.West };

        public static RectPoint GetClosestMissingInformationDirection(Vector3 furthestPosition, Vector3 playerPosition)
        {
            var indx = GetDirectionIndex(furthestPosition, playerPosition);
            return CardinalDirections[indx];
        }

        private static int GetDirectionIndex(Vector3 furthestPosition, Vector3 playerPosition)
        {
            var v = (furthestPosition.To2DXZ() - playerPosition.To2DXZ());
            // v is negated, so the angle points from the far position toward the player. Equal
            // positions give a zero vector and an angle of 0, which is East.
            var u = -v.normalized;

            var theta = Mathf.Atan2(u.y, u.x);
            if (theta < 0)
            {
                theta += 2 * Mathf.PI;
            }

            // For example, theta = pi/2 gives floor(2.5) = 2, which is North. The % 8 folds
            // angles just under 2*pi back to 0, East.
            var indx = Mathf.FloorToInt(8f * (theta + Mathf.PI / 8) / (2 * Mathf.PI)) % 8;
            return indx;
        }

        public static IEnumerable<RectPoint> SortByDirection(int directionIndex)
        {
            // Adds directionIndex to each entry's index, modulo 8. For example, index 2 (North)
            // gives North, NorthWest, NorthEast, West, East, SouthWest, SouthEast, South. A
            // negative index would give a negative array index. The result is lazy.
            return SortedDirections.Select(p => CardinalDirections[(System.Array.IndexOf(CardinalDirections, p) + directionIndex) % 8]);
        }

        public static IEnumerable<RectPoint> SortedByDirection(Vector3 furthestPosition, Vector3 playerPosition)
        {
            var indx = GetDirectionIndex(furthestPosition, playerPosition);
            return SortByDirection(indx);
        }
    }

    public class AlgorithmTest : MonoBehaviour
    {

        public void Start()
        {
            Debug.Log(TileAlgorithms.GetClosestMissingInformationDirection(Vector3.right, Vector3.zero));
            Debug.Log(TileAlgorithms.GetClosestMissingInformationDirection(Vector3.forward, Vector3.zero));
            Debug.Log(TileAlgorithms.GetClosestMissingInformationDirection(Vector3.left, Vector3.zero));
            Debug.Log(TileAlgorithms.GetClosestMissingInformationDirection(Vector3.back, Vector3.zero));
        }
    }
}
