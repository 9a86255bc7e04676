// Stand-in for Unity's physics, not the engine and no solver: colliders are axis-aligned boxes and
// bodies move by their velocity, which only the scripts change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeAll = 126
    }

    public enum ForceMode
    {
        Impulse = 1
    }

    /// <summary>A box of the given size centred on its transform.</summary>
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity;
        public RigidbodyConstraints constraints;

        /// <summary>Unit mass: the impulse is added to the velocity.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => velocity += force;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Transform transform;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        internal static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        static IEnumerable<Collider> Colliders() => Engine.Live().OfType<Collider>();

        /// <summary>
        /// Gravity is never applied and overlapping bodies are neither pushed apart nor bounced;
        /// scripts get only OnTriggerEnter or OnCollisionEnter, once when a pair starts to touch,
        /// and never the Stay or Exit messages that Unity sends.
        /// </summary>
        internal static void Step(List<Component> live)
        {
            foreach (var body in live.OfType<Rigidbody>().Where(b => !b.isKinematic))
            {
                var step = body.velocity * Time.deltaTime;

                for (int i = 0; i < 3; i++)
                {
                    if (((int)body.constraints & (2 << i)) != 0)
                    {
                        step[i] = 0;
                    }
                }

                body.transform.position += step;
            }

            var colliders = live.OfType<Collider>().ToList();
            var now = new HashSet<(int, int)>();

            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // A body on a parent object is not found here, while Unity would use the
                    // collider's attached rigidbody.
                    Rigidbody ra = a.GetComponent<Rigidbody>(), rb = b.GetComponent<Rigidbody>();
                    var key = (Math.Min(a.id, b.id), Math.Max(a.id, b.id));

                    if (ra == null && rb == null || !Overlap(a, b, out int axis, out var point))
                    {
                        continue;
                    }

                    now.Add(key);

                    if (touching.Contains(key))
                    {
                        continue;
                    }

                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.SendAll(a.gameObject, "OnTriggerEnter", b);
                        Engine.SendAll(b.gameObject, "OnTriggerEnter", a);
                    }
                    else if (ra != null && !ra.isKinematic || rb != null && !rb.isKinematic)
                    {
                        var toA = Hit(a, b, ra, rb, axis, point);
                        var toB = Hit(b, a, rb, ra, axis, point);
                        Engine.SendAll(a.gameObject, "OnCollisionEnter", toA);
                        Engine.SendAll(b.gameObject, "OnCollisionEnter", toB);
                    }
                }
            }

            touching = now;
        }

        // The centre of the overlap, and the axis along which it is thinnest.
        static bool Overlap(Collider a, Collider b, out int axis, out Vector3 point)
        {
            axis = 0;
            point = Vector3.zero;
            float least = float.MaxValue;
            Vector3 pa = a.transform.position, pb = b.transform.position;

            for (int i = 0; i < 3; i++)
            {
                float lo = Math.Max(pa[i] - a.size[i] / 2, pb[i] - b.size[i] / 2);
                float hi = Math.Min(pa[i] + a.size[i] / 2, pb[i] + b.size[i] / 2);

                if (hi <= lo)
                {
                    return false;
                }

                point[i] = (lo + hi) / 2;

                if (hi - lo < least)
                {
                    least = hi - lo;
                    axis = i;
                }
            }

            return true;
        }

        static Collision Hit(Collider self, Collider other, Rigidbody mine, Rigidbody theirs, int axis, Vector3 point)
        {
            var normal = Vector3.zero;
            normal[axis] = self.transform.position[axis] < other.transform.position[axis] ? -1 : 1;
            var velocity = (mine == null ? Vector3.zero : mine.velocity) - (theirs == null ? Vector3.zero : theirs.velocity);
            return new Collision { collider = other, relativeVelocity = velocity, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
        }

        /// <summary>The nearest box ahead; a box that holds the origin is passed over.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            direction = direction.normalized;
            float best = maxDistance;
            bool found = false;

            foreach (var c in Colliders())
            {
                float enter = 0, exit = float.MaxValue;
                int face = -1;
                var centre = c.transform.position;

                for (int i = 0; i < 3; i++)
                {
                    float lo = centre[i] - c.size[i] / 2 - origin[i], hi = centre[i] + c.size[i] / 2 - origin[i];

                    if (Math.Abs(direction[i]) < 1e-6f)
                    {
                        exit = lo > 0 || hi < 0 ? -1 : exit;
                        continue;
                    }

                    float near = Math.Min(lo / direction[i], hi / direction[i]), far = Math.Max(lo / direction[i], hi / direction[i]);

                    if (near > enter)
                    {
                        enter = near;
                        face = i;
                    }

                    exit = Math.Min(exit, far);
                }

                if (face >= 0 && enter <= exit && enter < best)
                {
                    best = enter;
                    found = true;
                    var normal = Vector3.zero;
                    normal[face] = direction[face] > 0 ? -1 : 1;
                    hit = new RaycastHit { point = origin + direction * enter, normal = normal, transform = c.transform };
                }
            }

            return found;
        }

        /// <summary>Every box on the mask's layers within radius of the swept segment.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            var end = origin + direction.normalized * maxDistance;
            // Only transform is set in each hit; point and normal stay zero, where Unity fills
            // them.
            return Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && Nearest(c, origin, end) <= radius)
                .Select(c => new RaycastHit { transform = c.transform }).ToArray();
        }

        /// <summary>The distance to a box is convex along the segment, so a ternary search finds its least.</summary>
        static float Nearest(Collider c, Vector3 from, Vector3 to)
        {
            float lo = 0, hi = 1;

            for (int k = 0; k < 40; k++)
            {
                float a = (2 * lo + hi) / 3, b = (lo + 2 * hi) / 3;
                (lo, hi) = Distance(c, Vector3.Lerp(from, to, a)) < Distance(c, Vector3.Lerp(from, to, b)) ? (lo, b) : (a, hi);
            }

            return Distance(c, Vector3.Lerp(from, to, lo));
        }

        static float Distance(Collider c, Vector3 p)
        {
            var outside = Vector3.zero;
            var centre = c.transform.position;

            for (int i = 0; i < 3; i++)
            {
                outside[i] = Math.Max(Math.Abs(p[i] - centre[i]) - c.size[i] / 2, 0);
            }

            return outside.magnitude;
        }
    }
}
