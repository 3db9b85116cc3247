// Stand-in for the game engine's physics (UnityEngine) and navigation (UnityEngine.AI), kept plain:
// box colliders scaled by the world scale, trigger enter/stay messages, a rigidbody with gravity and
// drag, a character controller that stops at the ground plane y = 0, raycasts against layer masks,
// and agents that walk straight to their destination.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalSize { get; }

        internal (Vector3 min, Vector3 max) WorldBounds()
        {
            Vector3 c = transform.TransformPoint(LocalCenter), s = Vector3.Scale(LocalSize, transform.lossyScale);
            Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
            return (c - half, c + half);
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public sealed class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        [NonSerialized] bool grounded;
        internal override Vector3 LocalCenter => center;
        /// <summary>
        /// The capsule is treated as an axis-aligned box with its radius and height, unlike Unity's
        /// rounded capsule that does not rotate with the object.
        /// </summary>
        internal override Vector3 LocalSize => new Vector3(radius * 2, height, radius * 2);
        public bool isGrounded => grounded;

        public void Move(Vector3 motion)
        {
            transform.position += motion;
            float bottom = WorldBounds().min.y;
            if (bottom < 0) transform.position += new Vector3(0, -bottom, 0);
            grounded = bottom <= 1e-4f;
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        public bool useGravity = true;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<T> Active<T>() where T : Component =>
            EngineHost.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());

        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var rb in Active<Rigidbody>())
            {
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
            }

            var colliders = Active<Collider>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Unity also needs a Rigidbody or a CharacterController on one side before it
                    // sends trigger messages; this stub does not check that, and it never sends
                    // OnTriggerExit when a pair stops overlapping.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b)) now.Add((a, b));
                }
            foreach (var (a, b) in now)
            {
                if (!touching.Contains((a, b)))
                {
                    EngineHost.Send(a.gameObject, "OnTriggerEnter", b);
                    EngineHost.Send(b.gameObject, "OnTriggerEnter", a);
                }
                EngineHost.Send(a.gameObject, "OnTriggerStay", b);
                EngineHost.Send(b.gameObject, "OnTriggerStay", a);
            }
            touching = now;

            foreach (var agent in Active<AI.NavMeshAgent>().Where(n => n.enabled)) agent.Step(dt);
        }

        static bool Overlap(Collider a, Collider b)
        {
            var (amin, amax) = a.WorldBounds();
            var (bmin, bmax) = b.WorldBounds();
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        /// <summary>
        /// An origin inside a box counts as a hit here because near starts at 0, unlike Unity,
        /// which does not report colliders that contain the ray's origin.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            direction = direction.normalized;
            foreach (var c in Active<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                var (min, max) = c.WorldBounds();
                float near = 0, far = maxDistance;
                bool hit = true;
                for (int axis = 0; axis < 3 && hit; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                    float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (Math.Abs(d) < 1e-8f) { hit = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    hit = near <= far;
                }
                if (hit) return true;
            }
            return false;
        }

        internal static void Reset() => touching.Clear();
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        /// <summary>
        /// The areaMask is ignored and the mesh is taken as the whole plane y = 0, so the hit is
        /// always the point straight below or above the source.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z) };
            return Math.Abs(sourcePosition.y) <= maxDistance;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        [NonSerialized] public bool isStopped;
        [NonSerialized] Vector3 destination;
        [NonSerialized] bool path;
        [NonSerialized] Vector3 currentVelocity;
        public bool hasPath => path;
        public bool pathPending => false;
        public Vector3 velocity => currentVelocity;

        public bool SetDestination(Vector3 target)
        {
            destination = new Vector3(target.x, transform.position.y, target.z);
            path = true;
            return true;
        }

        internal void Step(float dt)
        {
            currentVelocity = Vector3.zero;
            if (!path || isStopped) return;
            Vector3 toTarget = destination - transform.position;
            if (toTarget.magnitude <= speed * dt)
            {
                transform.position = destination;
                path = false;
                return;
            }
            currentVelocity = toTarget.normalized * speed;
            transform.position += currentVelocity * dt;
        }
    }
}
