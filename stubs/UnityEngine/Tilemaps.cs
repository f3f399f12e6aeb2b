// Stand-in for the Unity engine: Grid, Tilemap, tiles and cell <-> world conversion.
using System;
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public struct BoundsInt
    {
        public Vector3Int position, size;
        public BoundsInt(Vector3Int position, Vector3Int size) { this.position = position; this.size = size; }
        public int xMin => position.x;
        public int yMin => position.y;
        public int xMax => position.x + size.x;
        public int yMax => position.y + size.y;
        public override string ToString() => $"Position: {position}, Size: {size}";
    }

    public class GridLayout : Behaviour
    {
        // A Tilemap takes its cell size from the Grid above it.
        public virtual Vector3 cellSize
        {
            get => Vector3.one;
            set { }
        }

        private Vector3 CellLocal(Vector3 cell)
        {
            Vector3 s = cellSize;
            return new Vector3(cell.x * s.x, cell.y * s.y, cell.z * s.z);
        }

        /// <summary>
        /// Only a plain rectangular layout exists here. A Unity Grid also applies cellGap,
        /// cellLayout and cellSwizzle, none of which this stub has.
        /// </summary>
        public Vector3 CellToWorld(Vector3Int cell) => transform.TransformPoint(CellLocal(cell));
        public Vector3 GetCellCenterWorld(Vector3Int cell) => transform.TransformPoint(CellLocal(new Vector3(cell.x + 0.5f, cell.y + 0.5f, cell.z)));

        private Vector3Int LocalToCell(Vector3 local)
        {
            Vector3 s = cellSize;
            return new Vector3Int(Mathf.FloorToInt(Div(local.x, s.x)), Mathf.FloorToInt(Div(local.y, s.y)), Mathf.FloorToInt(Div(local.z, s.z)));
        }

        public Vector3Int WorldToCell(Vector3 world) => LocalToCell(transform.InverseTransformPoint(world));

        // Snaps values a rounding error away from a cell edge onto it, so CellToWorld and WorldToCell round-trip.
        private static float Div(float a, float b)
        {
            if (b == 0) return 0;
            float q = a / b, r = MathF.Round(q);
            return Math.Abs(q - r) < 1e-4f ? r : q;
        }
    }

    public class Grid : GridLayout
    {
        [SerializeField] private Vector3 m_CellSize = new Vector3(1, 1, 0);

        public override Vector3 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    [Flags]
    public enum TileFlags
    {
        None = 0, LockColor = 1, LockTransform = 2
    }

    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        /// <summary>
        /// Unity's Tile.ColliderType also has a Grid option, which is missing in this stub.
        /// </summary>
        public enum ColliderType { None, Sprite }

        public Sprite sprite;
        public Matrix4x4 transform = Matrix4x4.identity;
        public TileFlags flags = TileFlags.LockColor;
        public ColliderType colliderType = ColliderType.Sprite;
    }

    public class Tilemap : GridLayout
    {
        private class Cell
        {
            public TileBase tile;
            public Matrix4x4 matrix;
            public TileFlags flags;
        }

        private readonly Dictionary<Vector3Int, Cell> _cells = new Dictionary<Vector3Int, Cell>();
        private bool _hasBounds;
        private Vector3Int _min, _max;
        private float _maxTileScale = 1f;

        public Grid layoutGrid => transform.parent != null ? transform.parent.GetComponent<Grid>() : null;
        public override Vector3 cellSize
        {
            get => layoutGrid != null ? layoutGrid.cellSize : Vector3.one;
            set { }
        }

        public Vector3Int origin => _min;
        public Vector3Int size => _max - _min;

        internal int TileCount => _cells.Count;

        // Cells a scaled tile may reach beyond its own.
        internal int CellMargin => Mathf.CeilToInt((_maxTileScale - 1f) / 2f);

        // Bounds of the filled cells (cellBounds never shrinks), recomputed only after removals.
        private BoundsInt _filled;
        private bool _filledDirty = true;

        internal BoundsInt filledBounds
        {
            get
            {
                if (_filledDirty)
                {
                    _filledDirty = false;
                    _filled = new BoundsInt(new Vector3Int(int.MaxValue, int.MaxValue, 0), Vector3Int.zero);
                    foreach (Vector3Int p in _cells.Keys) GrowFilled(p);
                }
                return _filled;
            }
        }

        private void GrowFilled(Vector3Int p)
        {
            if (_filled.size.x == 0)
            {
                _filled = new BoundsInt(new Vector3Int(p.x, p.y, 0), Vector3Int.one);
                return;
            }
            int x0 = Math.Min(_filled.xMin, p.x), y0 = Math.Min(_filled.yMin, p.y);
            _filled = new BoundsInt(new Vector3Int(x0, y0, 0), new Vector3Int(Math.Max(_filled.xMax, p.x + 1) - x0, Math.Max(_filled.yMax, p.y + 1) - y0, 1));
        }

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                _filledDirty |= _cells.Remove(position);
                return;
            }
            Tile t = tile as Tile;
            _cells[position] = new Cell
            {
                tile = tile,
                matrix = t != null ? t.transform : Matrix4x4.identity,
                flags = t != null ? t.flags : TileFlags.None
            };
            Grow(position);
            if (!_filledDirty) GrowFilled(position);
            TrackScale(_cells[position].matrix);
        }

        private void Grow(Vector3Int p)
        {
            if (!_hasBounds)
            {
                _hasBounds = true;
                _min = p;
                _max = p + Vector3Int.one;
                return;
            }
            _min = new Vector3Int(Math.Min(_min.x, p.x), Math.Min(_min.y, p.y), Math.Min(_min.z, p.z));
            _max = new Vector3Int(Math.Max(_max.x, p.x + 1), Math.Max(_max.y, p.y + 1), Math.Max(_max.z, p.z + 1));
        }

        private void TrackScale(Matrix4x4 m) => _maxTileScale = Math.Max(_maxTileScale, Math.Max(Math.Abs(m.m00), Math.Abs(m.m11)));

        public TileBase GetTile(Vector3Int position) => _cells.TryGetValue(position, out Cell c) ? c.tile : null;
        public bool HasTile(Vector3Int position) => _cells.ContainsKey(position);

        // Instantiate copies the painted cells, as Unity serializes them.
        internal void CopyCells(Tilemap from)
        {
            // Only the cells are copied: origin, size, filled bounds and scale margin are not. A
            // Unity clone keeps the Tilemap's serialized origin and size.
            foreach (var kv in from._cells)
            {
                _cells[kv.Key] = new Cell { tile = kv.Value.tile, matrix = kv.Value.matrix, flags = kv.Value.flags };
            }
            _filledDirty = true;
        }

        public void SetTransformMatrix(Vector3Int position, Matrix4x4 transform)
        {
            if (_cells.TryGetValue(position, out Cell c) && (c.flags & TileFlags.LockTransform) == 0)
            {
                c.matrix = transform;
                TrackScale(transform);
            }
        }

        // World box of a filled cell: the cell scaled by its tile matrix about the cell centre.
        internal bool CellShape(Vector3Int p, out Shape2D shape)
        {
            shape = default;
            if (!_cells.TryGetValue(p, out Cell c) || (c.tile is Tile t && t.colliderType == Tile.ColliderType.None)) return false;
            Vector2 center = GetCellCenterWorld(p);
            Vector3 s = cellSize, ls = transform.lossyScale;
            // A tile with a Sprite collider gets the whole scaled cell box here. Unity's
            // TilemapCollider2D uses the sprite's physics shape instead.
            float hx = Math.Abs(s.x * ls.x * c.matrix.m00) / 2, hy = Math.Abs(s.y * ls.y * c.matrix.m11) / 2;
            shape = Shape2D.Box(center, ((Vector2)transform.right).normalized, ((Vector2)transform.up).normalized, hx, hy);
            return true;
        }
    }
}
