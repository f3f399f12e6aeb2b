// Stand-in for the Unity engine: 2D trigger colliders, overlap detection and trigger messages.
using System;
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    // A collider's shape in world XY: a circle, or a box given by its centre, unit axes and half sizes.
    internal struct Shape2D
    {
        public bool circle;
        public Vector2 c, ax, ay;
        public float r, hx, hy;
        public Vector2 min, max;

        public static Shape2D Circle(Vector2 c, float r) => new Shape2D { circle = true, c = c, r = r, min = c - new Vector2(r, r), max = c + new Vector2(r, r) };

        public static Shape2D Box(Vector2 c, Vector2 ax, Vector2 ay, float hx, float hy)
        {
            float ex = Math.Abs(ax.x) * hx + Math.Abs(ay.x) * hy, ey = Math.Abs(ax.y) * hx + Math.Abs(ay.y) * hy;
            return new Shape2D { c = c, ax = ax, ay = ay, hx = hx, hy = hy, min = c - new Vector2(ex, ey), max = c + new Vector2(ex, ey) };
        }

        public bool BoundsOverlap(Vector2 mn, Vector2 mx) => min.x < mx.x && max.x > mn.x && min.y < mx.y && max.y > mn.y;

        public static bool Overlap(in Shape2D a, in Shape2D b)
        {
            if (!a.BoundsOverlap(b.min, b.max)) return false;
            if (a.circle && b.circle) return (a.c - b.c).sqrMagnitude < (a.r + b.r) * (a.r + b.r);
            if (a.circle) return CircleBox(a, b);
            if (b.circle) return CircleBox(b, a);
            return Separated(a, b, a.ax) || Separated(a, b, a.ay) || Separated(a, b, b.ax) || Separated(a, b, b.ay) ? false : true;
        }

        private static bool CircleBox(in Shape2D c, in Shape2D b)
        {
            Vector2 d = c.c - b.c;
            float lx = Mathf.Clamp(Vector2.Dot(d, b.ax), -b.hx, b.hx), ly = Mathf.Clamp(Vector2.Dot(d, b.ay), -b.hy, b.hy);
            Vector2 closest = b.ax * lx + b.ay * ly;
            return (d - closest).sqrMagnitude < c.r * c.r;
        }

        private static float Radius(in Shape2D s, Vector2 axis) => Math.Abs(Vector2.Dot(s.ax, axis)) * s.hx + Math.Abs(Vector2.Dot(s.ay, axis)) * s.hy;

        private static bool Separated(in Shape2D a, in Shape2D b, Vector2 axis) => Math.Abs(Vector2.Dot(b.c - a.c, axis)) >= Radius(a, axis) + Radius(b, axis);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Shape2D _shape;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal virtual Shape2D WorldShape() => Shape2D.Circle(transform.TransformPoint(offset), 0);

        internal Vector2 Axis(Vector3 local)
        {
            Vector2 v = transform.rotation * local;
            return v.normalized;
        }

        // Does this collider overlap the given world shape (tilemaps test their cells)?
        internal virtual bool Overlaps(in Shape2D other) => Shape2D.Overlap(_shape, other);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Circle(transform.TransformPoint(offset), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Box(transform.TransformPoint(offset), Axis(Vector3.right), Axis(Vector3.up), Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
        }
    }

    // Colliders under one Rigidbody2D do not trigger each other.
    public class Rigidbody2D : Component
    {
    }

    /// <summary>
    /// This is empty here, while Unity's RaycastHit2D carries the hit collider, point, normal and
    /// distance.
    /// </summary>
    public struct RaycastHit2D
    {
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only Unity's built-in layer names are known here. A layer added in the project settings
        /// gives -1 here, where Unity would return its index.
        /// </summary>
        private static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) => Array.IndexOf(_names, layerName) is int i && i >= 0 && layerName != "" ? i : -1;
    }

    public static class Physics2D
    {
        // Pairs are compared by reference: destroyed colliders are all "== null" to Unity's equality.
        private sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) => ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            public int GetHashCode((Collider2D, Collider2D) p) => HashCode.Combine(p.Item1.GetInstanceID(), p.Item2.GetInstanceID());
        }

        private static readonly PairComparer _comparer = new PairComparer();
        private static readonly HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>(_comparer);

        internal static void ClearContacts() => _contacts.Clear();

        // Run by EngineLoop at the end of each frame: enter/stay/exit messages for trigger pairs.
        internal static void DetectTriggers()
        {
            List<Collider2D> live = new List<Collider2D>();
            foreach (Collider2D c in EngineLoop.Colliders)
            {
                if (c._destroyed || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                c._shape = c.WorldShape();
                live.Add(c);
            }
            // Sweep along x: after sorting by left edge, a pair can only overlap until b starts right of a.
            live.Sort((p, q) => p._shape.min.x.CompareTo(q._shape.min.x));
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>(_comparer);
            for (int i = 0; i < live.Count; i++)
            {
                Collider2D a = live[i];
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D b = live[j];
                    if (b._shape.min.x > a._shape.max.x) break;
                    // No Rigidbody2D is required here, while in Unity a trigger message needs at
                    // least one of the two colliders to have a Rigidbody2D.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (a.gameObject == b.gameObject) continue;
                    bool aMap = a is TilemapCollider2D, bMap = b is TilemapCollider2D;
                    if (aMap && bMap) continue;
                    if (!a._shape.BoundsOverlap(b._shape.min, b._shape.max)) continue;
                    Rigidbody2D ra = a.attachedRigidbody;
                    if (ra != null && ra == b.attachedRigidbody) continue;
                    bool hit = aMap ? a.Overlaps(b._shape) : b.Overlaps(a._shape);
                    if (hit) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            }
            List<(Collider2D, Collider2D)> exits = new List<(Collider2D, Collider2D)>();
            foreach (var pair in _contacts)
            {
                if (!now.Contains(pair)) exits.Add(pair);
            }
            _contacts.ExceptWith(exits);
            foreach (var (a, b) in exits)
            {
                Send(a, b, "OnTriggerExit2D");
            }
            foreach (var pair in now)
            {
                bool entered = _contacts.Add(pair);
                Send(pair.Item1, pair.Item2, entered ? "OnTriggerEnter2D" : "OnTriggerStay2D");
            }
        }

        private static void Send(Collider2D a, Collider2D b, string message)
        {
            Deliver(a, b, message);
            Deliver(b, a, message);
        }

        private static void Deliver(Collider2D to, Collider2D other, string message)
        {
            if (to._destroyed || !to.gameObject.activeInHierarchy) return;
            foreach (Component c in to.gameObject._components.ToArray())
            {
                // Disabled MonoBehaviours are skipped here, while Unity also sends trigger
                // messages to disabled ones.
                if (c is MonoBehaviour m && !m._destroyed && m.enabled && m._awoken) Lifecycle.Call(m, message, other);
            }
        }
    }
}

namespace UnityEngine.Tilemaps
{
    // The filled cells of the Tilemap on the same GameObject are boxes.
    public class TilemapCollider2D : Collider2D
    {
        internal override Shape2D WorldShape()
        {
            Tilemap map = GetComponent<Tilemap>();
            if (map == null || map.TileCount == 0) return Shape2D.Circle(new Vector2(float.MaxValue, float.MaxValue), 0);
            BoundsInt b = map.filledBounds;
            int m = map.CellMargin;
            Vector2 p0 = map.CellToWorld(new Vector3Int(b.xMin - m, b.yMin - m, 0)), p1 = map.CellToWorld(new Vector3Int(b.xMax + m, b.yMax + m, 0));
            Vector2 mn = new Vector2(Math.Min(p0.x, p1.x), Math.Min(p0.y, p1.y)), mx = new Vector2(Math.Max(p0.x, p1.x), Math.Max(p0.y, p1.y));
            return Shape2D.Box((mn + mx) * 0.5f, Vector2.right, Vector2.up, (mx.x - mn.x) / 2, (mx.y - mn.y) / 2);
        }

        internal override bool Overlaps(in Shape2D other)
        {
            if (!_shape.BoundsOverlap(other.min, other.max)) return false;
            Tilemap map = GetComponent<Tilemap>();
            int m = map.CellMargin;
            Vector3Int a = map.WorldToCell(other.min), b = map.WorldToCell(other.max);
            for (int x = Math.Min(a.x, b.x) - m; x <= Math.Max(a.x, b.x) + m; x++)
            {
                for (int y = Math.Min(a.y, b.y) - m; y <= Math.Max(a.y, b.y) + m; y++)
                {
                    if (map.CellShape(new Vector3Int(x, y, 0), out Shape2D cell) && Shape2D.Overlap(cell, other)) return true;
                }
            }
            return false;
        }
    }
}
