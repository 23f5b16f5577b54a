// Stand-in for Unity's physics (colliders, Rigidbody, queries; no solver) and navigation (NavMeshAgent).
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;
        /// <summary>
        /// Only the centre turns with the rotation here; the size stays on world axes, whereas
        /// Unity's bounds grow to enclose a rotated collider.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, scale);
                size = new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z));
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(LocalCenter, scale), size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => Vector3.one * radius * 2;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2);
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Moves by the full motion and returns nothing, unlike Unity, which stops at colliders and
        /// returns collision flags.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
        internal override Vector3 LocalSize => new Vector3(1, 2, 1);
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>
        /// Velocity changes at once here; Unity applies the force during the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void MovePosition(Vector3 target) => transform.position = target;
        public void MoveRotation(Quaternion target) => transform.rotation = target;

        internal void Integrate(float dt)
        {
            if (isKinematic || GetComponent<AI.NavMeshAgent>() is AI.NavMeshAgent agent && agent.enabled) return;
            if (useGravity) velocity += new Vector3(0, -9.81f, 0) * dt;
            transform.position += velocity * dt;
        }
    }

    public class Collision
    {
        public Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        internal static Collider[] Active() =>
            EngineHost.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.AllOf<Collider>()).Where(c => c.enabled).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>
        /// Each collider is tested as its world bounds box, so spheres and capsules are hit at
        /// their box corners, unlike Unity, which tests the true shape.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = maxDistance;
            foreach (Collider c in Active())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                Bounds b = c.bounds;
                if (b.Contains(origin) || !Enter(b, origin, d, out float t) || t > best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, distance = t, point = origin + d * t };
            }
            return hitInfo.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        /// <summary>
        /// Results are sorted nearest first by box distance; Unity guarantees no order.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) =>
            Active().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && (c.bounds.ClosestPoint(position) - position).magnitude <= radius)
                .OrderBy(c => (c.bounds.ClosestPoint(position) - position).magnitude).ToArray();

        // Slab test: the distance along the ray where it enters the box.
        static bool Enter(Bounds b, Vector3 o, Vector3 d, out float t)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { b.min.x, b.min.y, b.min.z }, maxs = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) { t = 0; return false; }
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                near = System.Math.Max(near, System.Math.Min(t1, t2));
                far = System.Math.Min(far, System.Math.Max(t1, t2));
            }
            t = near;
            return near <= far && near >= 0;
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 target;
        bool hasTarget;
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        public bool pathPending => false;
        public bool isOnNavMesh => true;
        public Vector3 destination { get => hasTarget ? target : transform.position; set => SetDestination(value); }
        public float remainingDistance => hasTarget ? Vector3.Distance(transform.position, target) : 0f;

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasTarget = true;
            return true;
        }
        public void ResetPath() => hasTarget = false;

        /// <summary>
        /// The agent walks straight at the target at constant speed with no path or acceleration,
        /// unlike Unity's agent, which follows a navmesh path.
        /// </summary>
        internal void Step(float dt)
        {
            if (!enabled || isStopped || !hasTarget) return;
            Vector3 way = target - transform.position;
            if (way.magnitude <= stoppingDistance) return;
            transform.position = Vector3.MoveTowards(transform.position, target, speed * dt);
            Vector3 flat = new Vector3(way.x, 0, way.z);
            if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
