using System.Collections.Generic;
using Mono;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Cell arithmetic of the square map (cells are Vector3Int with z = 0).
    /// </summary>
    public static class RectMapHelper
    {
        // The four steps, indexed by InputDirection: Right, Up, Left, Down.
        public static readonly Vector3Int[] neighbor4 = { Vector3Int.right, Vector3Int.up, Vector3Int.left, Vector3Int.down };

        private static readonly Vector3Int[] _neighbor8 =
        {
            new Vector3Int(-1, 1), new Vector3Int(0, 1), new Vector3Int(1, 1),
            new Vector3Int(-1, 0), new Vector3Int(1, 0),
            new Vector3Int(-1, -1), new Vector3Int(0, -1), new Vector3Int(1, -1),
        };

        // The eight cells around cell, which a 3x3 obstacle also covers.
        public static List<Vector3Int> GetNeighbors(Vector3Int cell)
        {
            List<Vector3Int> neighbors = new List<Vector3Int>(_neighbor8.Length);
            foreach (Vector3Int offset in _neighbor8)
            {
                neighbors.Add(cell + offset);
            }
            return neighbors;
        }

        // The cell distance steps away in direction; distance 0 or direction None give cell itself.
        public static Vector3Int GetNeighbor(Vector3Int cell, InputDirection direction, int distance = 1)
        {
            return cell + Step(direction) * distance;
        }

        // The diagonal cell one step in each direction, e.g. the target cell of a turn.
        public static Vector3Int GetNeighbor(Vector3Int cell, InputDirection first, InputDirection second)
        {
            return cell + Step(first) + Step(second);
        }

        // Unit world vector of the direction (zero for None).
        public static Vector3 GetDirectionVector(InputDirection direction)
        {
            return Step(direction);
        }

        // Steps between two cells when moving only along the axes.
        public static int Distance(Vector3Int a, Vector3Int b)
        {
            return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
        }

        private static Vector3Int Step(InputDirection direction)
        {
            return direction == InputDirection.None ? Vector3Int.zero : neighbor4[(int)direction];
        }
    }
}
