// Stand-in for the Unity engine, which cannot run here: 2D physics for unrotated boxes, circles and
// tilemaps. Bodies move by their velocity each fixed step and stop at solid colliders; contacts,
// triggers and queries as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    /// <summary>
    /// A box (centre and half size) or a circle (centre and radius in half.x). Touching edges do
    /// not overlap.
    /// </summary>
    internal struct Shape
    {
        public Vector2 centre, half;
        public bool round;

        public Vector2 min => centre - half;
        public Vector2 max => centre + half;

        public static Shape box(Vector2 min, Vector2 max) => new Shape { centre = (min + max) / 2, half = (max - min) / 2 };

        public static Shape circle(Vector2 centre, float radius) => new Shape { centre = centre, half = new Vector2(radius, radius), round = true };

        public Shape moved(Vector2 by, float grow) => new Shape { centre = centre + by, half = half + new Vector2(grow, grow), round = round };

        public bool overlaps(Shape o)
        {
            if (half.x < 0 || o.half.x < 0) return false;
            if (!round && !o.round) return Math.Abs(centre.x - o.centre.x) < half.x + o.half.x && Math.Abs(centre.y - o.centre.y) < half.y + o.half.y;
            if (round && o.round) return (centre - o.centre).magnitude < half.x + o.half.x;
            Shape c = round ? this : o, b = round ? o : this;
            Vector2 nearest = new Vector2(Math.Clamp(c.centre.x, b.min.x, b.max.x), Math.Clamp(c.centre.y, b.min.y, b.max.y));
            return (c.centre - nearest).magnitude < c.half.x;
        }

        public bool contains(Vector2 p) => overlaps(circle(p, 1e-4f));

        /// <summary>
        /// Distance along the unit direction to where a ray from the origin enters, or -1.
        /// </summary>
        public float ray(Vector2 origin, Vector2 direction)
        {
            if (round)
            {
                Vector2 m = origin - centre;
                float b = m.x * direction.x + m.y * direction.y, c = m.x * m.x + m.y * m.y - half.x * half.x, disc = b * b - c;
                if ((c > 0 && b > 0) || disc < 0) return -1;
                return Math.Max(0, -b - (float)Math.Sqrt(disc));
            }
            float near = 0, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return -1;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal Rigidbody2D body => gameObject.GetComponent<Rigidbody2D>();

        internal virtual Shape shape => default;

        internal virtual Shape bounds => shape;

        /// <summary>
        /// The solid pieces near the given box: the collider's own shape, or a tilemap's cells.
        /// </summary>
        internal virtual IEnumerable<Shape> parts(Shape near)
        {
            yield return shape;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// The box ignores the transform's rotation and has no offset; Unity's box collider turns
        /// with its object.
        /// </summary>
        internal override Shape shape
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 half = new Vector2(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y)) / 2;
                return Shape.box((Vector2)transform.position - half, (Vector2)transform.position + half);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape shape => Shape.circle(transform.position, radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y)));
    }

    public class Rigidbody2D : Component
    {
        Vector2 currentVelocity;
        float currentMass = 1;

        // A destroyed body's members throw, as in the engine.
        T alive<T>(T value) => destroyed ? throw new MissingReferenceException("The object of type 'Rigidbody2D' has been destroyed") : value;

        public Vector2 velocity
        {
            get => alive(currentVelocity);
            set => currentVelocity = alive(value);
        }

        public Vector2 position => alive((Vector2)transform.position);

        public float mass
        {
            get => alive(currentMass);
            // Setting mass on a destroyed body does not throw here, unlike Unity, and step never
            // reads mass.
            set => currentMass = value;
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Vector2 relativeVelocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Minimap" }, layerName);
    }

    public static class Physics2D
    {
        public static bool queriesStartInColliders = true;
        static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(GameObject, GameObject)> contacts = new HashSet<(GameObject, GameObject)>();

        static List<Collider2D> live => Engine.all<Collider2D>().Where(c => c.enabled).ToList();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => overlapping(Shape.circle(point, radius));

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
        {
            return overlapping(Shape.box(new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y)), new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y))));
        }

        static Collider2D[] overlapping(Shape area) => live.Where(c => c.parts(area).Any(p => p.overlaps(area))).ToArray();

        /// <summary>
        /// The nearest hit, triggers included; skips the "Ignore Raycast" layer and, while
        /// queriesStartInColliders is false, colliders that hold the origin.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity)
        {
            Vector2 d = direction.normalized;
            var hit = new RaycastHit2D { distance = distance };
            foreach (Collider2D c in live.Where(c => c.gameObject.layer != LayerMask.NameToLayer("Ignore Raycast")))
            {
                List<Shape> pieces = c.parts(c.bounds).ToList();
                if (!queriesStartInColliders && pieces.Any(p => p.contains(origin))) continue;
                foreach (Shape p in pieces)
                {
                    float t = p.ray(origin, d);
                    if (t >= 0 && t <= hit.distance) hit = new RaycastHit2D { collider = c, distance = t };
                }
            }
            if (hit.collider == null) hit.distance = 0;
            return hit;
        }

        internal static void reset()
        {
            queriesStartInColliders = true;
            triggers.Clear();
            contacts.Clear();
        }

        static bool touch(Collider2D a, Collider2D b, Vector2 shift, float grow)
        {
            Shape bounds = b.bounds;
            foreach (Shape piece in a.parts(bounds.moved(-shift, grow)))
            {
                Shape moved = piece.moved(shift, grow);
                if (!moved.overlaps(bounds)) continue;
                if (b.parts(moved).Any(p => moved.overlaps(p))) return true;
            }
            return false;
        }

        static (GameObject, GameObject) pair(GameObject a, GameObject b) => a.id < b.id ? (a, b) : (b, a);

        static void tell(GameObject target, string message, object about)
        {
            if (target.destroyed || !target.activeInHierarchy) return;
            foreach (Component c in target.components.ToArray()) Engine.send(c, message, about);
        }

        /// <summary>
        /// Moves each body along x, then y, in steps of at most 0.1 units, and stops it where a step
        /// would newly overlap a solid collider; then sends new contacts and trigger changes.
        /// </summary>
        internal static void step(float dt)
        {
            List<Collider2D> colliders = live;
            List<Collider2D> solids = colliders.Where(c => !c.isTrigger).ToList();
            var hits = new List<(GameObject a, GameObject b, Vector2 relative)>();
            // Only velocity moves a body here: no gravity, drag, mass or bounce acts, while
            // Unity's bodies fall under a default gravityScale of 1 and push one another by mass.
            // A blocked axis simply has its velocity set to zero.
            foreach (Rigidbody2D body in Engine.all<Rigidbody2D>())
            {
                GameObject self = body.gameObject;
                List<Collider2D> mine = solids.Where(c => c.gameObject == self).ToList();
                Vector2 start = body.velocity, v = start;
                for (int axis = 0; axis < 2; axis++)
                {
                    float move = (axis == 0 ? v.x : v.y) * dt;
                    int count = (int)Math.Ceiling(Math.Abs(move) / 0.1f);
                    for (int k = 0; k < count; k++)
                    {
                        Vector2 shift = axis == 0 ? new Vector2(move / count, 0) : new Vector2(0, move / count);
                        var blockers = solids.Where(o => o.gameObject != self && mine.Any(m => touch(m, o, shift, 0) && !touch(m, o, Vector2.zero, 0))).ToList();
                        if (blockers.Count > 0)
                        {
                            foreach (Collider2D o in blockers) hits.Add((self, o.gameObject, start - (o.body?.velocity ?? Vector2.zero)));
                            v = axis == 0 ? new Vector2(0, v.y) : new Vector2(v.x, 0);
                            break;
                        }
                        body.transform.position += (Vector3)shift;
                    }
                }
                body.velocity = v;
            }

            // A contact lasts while the two stay within a hair of each other.
            contacts.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed || !solids.Any(a => a.gameObject == p.Item1 && solids.Any(b => b.gameObject == p.Item2 && touch(a, b, Vector2.zero, 0.15f))));
            // Only OnCollisionEnter2D is sent from here; Unity also sends OnCollisionStay2D and
            // OnCollisionExit2D.
            foreach (var hit in hits)
            {
                if (!contacts.Add(pair(hit.a, hit.b))) continue;
                tell(hit.a, "OnCollisionEnter2D", new Collision2D { gameObject = hit.b, relativeVelocity = hit.relative });
                tell(hit.b, "OnCollisionEnter2D", new Collision2D { gameObject = hit.a, relativeVelocity = -hit.relative });
            }

            // Trigger pairs: a trigger and another collider, one of them on a body.
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in colliders.Where(c => c.body != null))
            {
                foreach (Collider2D b in colliders)
                {
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && touch(a, b, Vector2.zero, 0)) now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            }
            foreach (var p in now.Where(p => !triggers.Contains(p)).ToList())
            {
                tell(p.Item1.gameObject, "OnTriggerEnter2D", p.Item2);
                tell(p.Item2.gameObject, "OnTriggerEnter2D", p.Item1);
            }
            foreach (var p in triggers.Where(p => !now.Contains(p)).ToList())
            {
                tell(p.Item1.gameObject, "OnTriggerExit2D", p.Item2);
                tell(p.Item2.gameObject, "OnTriggerExit2D", p.Item1);
            }
            triggers = now;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    /// <summary>
    /// Solid where a cell's tile has a collider type.
    /// </summary>
    public class TilemapCollider2D : Collider2D
    {
        Tilemap map => GetComponent<Tilemap>();

        [NonSerialized] int boundsVersion = -1;
        [NonSerialized] Shape cellBounds;

        /// <summary>
        /// Each solid tile fills a whole one-unit cell here, whatever its collider type; Unity
        /// gives a Sprite-type tile its sprite's physics shape and sizes cells by the grid.
        /// </summary>
        bool solid(Vector3Int cell) => map.GetTile(cell) is Tile tile && tile.colliderType != Tile.ColliderType.None;

        internal override Shape bounds
        {
            get
            {
                if (boundsVersion != map.version)
                {
                    boundsVersion = map.version;
                    var cells = map.cells.Keys.Where(solid).ToList();
                    cellBounds = cells.Count == 0 ? Shape.box(new Vector2(0, 0), new Vector2(-1, -1))
                        : Shape.box(new Vector2(cells.Min(c => c.x), cells.Min(c => c.y)), new Vector2(cells.Max(c => c.x) + 1, cells.Max(c => c.y) + 1));
                }
                return cellBounds.moved(transform.position, 0);
            }
        }

        internal override IEnumerable<Shape> parts(Shape near)
        {
            Vector2 origin = transform.position;
            int x0 = (int)Math.Floor(near.min.x - origin.x), x1 = (int)Math.Floor(near.max.x - origin.x);
            int y0 = (int)Math.Floor(near.min.y - origin.y), y1 = (int)Math.Floor(near.max.y - origin.y);
            IEnumerable<Vector3Int> cells = (long)(x1 - x0 + 1) * (y1 - y0 + 1) > map.cells.Count || x1 < x0 || y1 < y0
                ? map.cells.Keys.Where(c => c.x >= x0 && c.x <= x1 && c.y >= y0 && c.y <= y1).ToList()
                : Enumerable.Range(x0, x1 - x0 + 1).SelectMany(x => Enumerable.Range(y0, y1 - y0 + 1).Select(y => new Vector3Int(x, y, 0)));
            return cells.Where(solid).Select(c => Shape.box(origin + new Vector2(c.x, c.y), origin + new Vector2(c.x + 1, c.y + 1))).ToList();
        }
    }
}
