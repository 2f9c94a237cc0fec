// Plain stand-in for the Unity engine's 2D physics: bodies moved by velocity and gravity, boxes
// that overlap (swept along a body's step) send trigger and collision messages; no resolution.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse }

    /// <summary>Mass 1; gravity pulls it unless it is kinematic.</summary>
    public class Rigidbody2D : Component
    {
        Vector2 v;
        internal bool sleeping;
        public bool isKinematic { get; set; }
        public Vector2 velocity { get => v; set { v = value; sleeping = false; } }
        public void Sleep() { sleeping = true; v = Vector2.zero; }
        public void WakeUp() { sleeping = false; }
        /// <summary>An impulse: the velocity changes at once.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            sleeping = false;
            v += force;
        }
    }

    /// <summary>An axis-aligned box (1x1 unless a BoxCollider2D sets its size) around its object,
    /// scaled by the object's scale.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        internal virtual Vector2 LocalSize => Vector2.one;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal Vector2 Center => transform.position;
        internal Vector2 HalfExtents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float hx = Math.Abs(LocalSize.x * s.x) / 2, hy = Math.Abs(LocalSize.y * s.y) / 2;
                double r = transform.eulerAngles.z * Math.PI / 180;
                float c = (float)Math.Abs(Math.Cos(r)), n = (float)Math.Abs(Math.Sin(r));
                // A turned box is replaced by its axis-aligned bound, while Unity tests the turned
                // box itself. For example, a 1x1 box at 45 degrees gets half extents of about 0.71
                // here, so it counts as 1.41 wide.
                return new Vector2(c * hx + n * hy, n * hx + c * hy);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 LocalSize => size;
    }

    /// <summary>The other side of a collision.</summary>
    public class Collision2D
    {
        internal Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        static readonly Vector2 gravity = new Vector2(0f, -9.81f);
        static readonly bool[,] ignored = new bool[32, 32];
        static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

        class Contact { public Collider2D a, b; public bool trigger; }
        struct Box { public Vector2 center, half; }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        internal static void ResetState()
        {
            Array.Clear(ignored, 0, ignored.Length);
            contacts.Clear();
        }

        static List<T> Live<T>() where T : Component
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T t && (!(c is Behaviour b) || b.enabled)) list.Add(t);
            }
            return list;
        }

        /// <summary>One fixed step: move the bodies, then send Enter/Exit messages for pairs that
        /// started or stopped touching.</summary>
        internal static void Step(float dt)
        {
            var moved = new Dictionary<Rigidbody2D, Vector2>();
            foreach (Rigidbody2D rb in Live<Rigidbody2D>())
            {
                if (rb.sleeping) continue;
                Vector2 v = rb.velocity;
                if (!rb.isKinematic) v += gravity * dt;
                if (v != rb.velocity) rb.velocity = v;
                Vector3 p = rb.transform.position;
                Vector2 d = v * dt;
                if (d == Vector2.zero) continue;
                rb.transform.position = new Vector3(p.x + d.x, p.y + d.y, p.z);
                moved[rb] = d;
            }

            List<Collider2D> cols = Live<Collider2D>();
            int n = cols.Count;
            var bodies = new Rigidbody2D[n];
            var boxes = new Box[n];
            var step = new Vector2[n];
            var awake = new bool[n];
            for (int i = 0; i < n; i++)
            {
                Collider2D c = cols[i];
                bodies[i] = c.attachedRigidbody;
                boxes[i] = new Box { center = c.Center, half = c.HalfExtents };
                awake[i] = bodies[i] != null && !bodies[i].sleeping;
                if (awake[i] && moved.TryGetValue(bodies[i], out Vector2 d)) step[i] = d;
            }
            var now = new Dictionary<long, Contact>();
            var entered = new List<Contact>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    if (!awake[i] && !awake[j])
                    {
                        if (contacts.Count > 0 && contacts.TryGetValue(Key(a, b), out Contact kept)) now[Key(a, b)] = kept;
                        continue;
                    }
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb)) continue;
                    if (ignored[a.gameObject.layer, b.gameObject.layer]) continue;
                    long key = Key(a, b);
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!Moving(ra, trigger) && !Moving(rb, trigger))
                    {
                        if (contacts.TryGetValue(key, out Contact kept)) now[key] = kept;
                        continue;
                    }
                    if (!Touch(boxes[i], boxes[j], step[i] - step[j])) continue;
                    if (!contacts.TryGetValue(key, out Contact c))
                    {
                        c = new Contact { a = a, b = b, trigger = trigger };
                        entered.Add(c);
                    }
                    now[key] = c;
                }
            }
            var old = contacts;
            contacts = now;
            foreach (Contact c in entered)
            {
                if (c.trigger)
                {
                    Notify(c.a, "OnTriggerEnter2D", c.b);
                    Notify(c.b, "OnTriggerEnter2D", c.a);
                }
                else
                {
                    Notify(c.a, "OnCollisionEnter2D", new Collision2D { collider = c.b });
                    Notify(c.b, "OnCollisionEnter2D", new Collision2D { collider = c.a });
                }
            }
            foreach (KeyValuePair<long, Contact> kv in old)
            {
                Contact c = kv.Value;
                // Collision contacts that end send nothing, and no Stay messages are sent at all.
                // Unity sends OnCollisionExit2D, OnCollisionStay2D and OnTriggerStay2D.
                if (now.ContainsKey(kv.Key) || !c.trigger) continue;
                Notify(c.a, "OnTriggerExit2D", c.b);
                Notify(c.b, "OnTriggerExit2D", c.a);
            }
        }

        static long Key(Collider2D a, Collider2D b)
        {
            int x = Math.Min(a.id, b.id), y = Math.Max(a.id, b.id);
            return ((long)x << 32) | (uint)y;
        }

        /// <summary>Triggers need an awake body; collisions an awake dynamic body or one with velocity.</summary>
        static bool Moving(Rigidbody2D rb, bool trigger)
            => rb != null && !rb.sleeping && (trigger || !rb.isKinematic || rb.velocity != Vector2.zero);

        /// <summary>Whether the boxes touch now or touched anywhere along a's step (rel = a's
        /// displacement relative to b this step).</summary>
        static bool Touch(Box a, Box b, Vector2 rel)
        {
            Vector2 h = a.half + b.half;
            Vector2 end = a.center - b.center, start = end - rel;
            float t0 = 0f, t1 = 1f;
            return Clip(start.x, rel.x, h.x, ref t0, ref t1) && Clip(start.y, rel.y, h.y, ref t0, ref t1);
        }

        /// <summary>Slab test of the segment start + t*d (t in [t0,t1]) against [-h, h].</summary>
        static bool Clip(float start, float d, float h, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-9f) return Math.Abs(start) <= h;
            float ta = (-h - start) / d, tb = (h - start) / d;
            if (ta > tb) { float s = ta; ta = tb; tb = s; }
            t0 = Math.Max(t0, ta);
            t1 = Math.Min(t1, tb);
            return t0 <= t1;
        }

        /// <summary>To every MonoBehaviour of the collider's object, and of its body's object if
        /// that is another one.</summary>
        static void Notify(Collider2D self, string message, object arg)
        {
            if (self.destroyed) return;
            Engine.SendToObject(self.gameObject, message, arg);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Engine.SendToObject(rb.gameObject, message, arg);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in Live<Collider2D>())
            {
                Vector2 d = point - c.Center, h = c.HalfExtents;
                float dx = Math.Max(Math.Abs(d.x) - h.x, 0f), dy = Math.Max(Math.Abs(d.y) - h.y, 0f);
                // Layers are not filtered here, while Unity's default mask leaves out the Ignore
                // Raycast layer.
                if (dx * dx + dy * dy <= radius * radius) list.Add(c);
            }
            return list.ToArray();
        }

        /// <summary>The game casts only with a zero direction: the collider under the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored, so any ray reports only the collider at its origin. Unity
            // casts along the direction.
            Collider2D[] under = OverlapCircleAll(origin, 0f);
            return new RaycastHit2D { collider = under.Length > 0 ? under[0] : null };
        }
    }
}
