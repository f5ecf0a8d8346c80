// Stand-in for Unity's physics (UnityEngine): colliders are boxes; no simulation runs, so the host fires
// OnTriggerEnter with SendMessage. NavMeshAgent stands in for Unity's navigation (UnityEngine.AI).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // A box of size centred on its transform
    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 size = new Vector3(1, 1, 1);

        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 min = transform.position - size / 2, max = transform.position + size / 2;
            return new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
        }

        // How far along the ray it enters the box, or null when it misses or starts inside
        internal float? Entry(Vector3 origin, Vector3 direction)
        {
            Vector3 min = transform.position - size / 2, max = transform.position + size / 2;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Slab(origin.x, direction.x, min.x, max.x, ref near, ref far);
            Slab(origin.y, direction.y, min.y, max.y, ref near, ref far);
            Slab(origin.z, direction.z, min.z, max.z, ref near, ref far);
            return near >= 0 && near <= far ? near : null;
        }

        private static void Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (direction == 0)
            {
                if (origin < min || origin > max) far = float.NegativeInfinity;
                return;
            }
            float first = (min - origin) / direction, second = (max - origin) / direction;
            near = Math.Max(near, Math.Min(first, second));
            far = Math.Min(far, Math.Max(first, second));
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(collider => Vector3.Distance(collider.ClosestPoint(position), position) <= radius).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (Collider collider in Colliders(layerMask))
            {
                float? distance = collider.Entry(origin, direction.normalized);
                if (distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, distance = distance.Value };
                }
            }
            return hitInfo.collider != null;
        }

        // The enabled colliders on the layers of the mask
        private static IEnumerable<Collider> Colliders(int layerMask) =>
            Engine.objects.Where(gameObject => gameObject && (layerMask & (1 << gameObject.layer)) != 0)
                .SelectMany(gameObject => gameObject.components.OfType<Collider>()).Where(collider => collider.enabled);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        // An impulse on a body of mass 1; a kinematic body is left to its animation
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic) velocity += force;
        }
    }

    public enum ForceMode { Impulse }
}

namespace UnityEngine.AI
{
    // Walks its transform straight at speed toward its destination, facing the way it walks
    public class NavMeshAgent : Behaviour
    {
        public float speed;
        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }
        private bool _arrived;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            _arrived = false;
            return true;
        }

        private void Update()
        { // The path holds for the frame of arrival, so that the scripts see it arrive
            if (_arrived) hasPath = false;
            if (!hasPath) return;

            Vector3 way = destination - transform.position;
            Vector3 facing = new Vector3(way.x, 0, way.z);
            if (facing.magnitude > 0) transform.forward = facing;

            float step = speed * Time.deltaTime;
            _arrived = way.magnitude <= step;
            transform.position = _arrived ? destination : transform.position + way.normalized * step;
        }
    }
}
