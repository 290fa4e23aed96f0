// A plain stand-in for the Unity engine: axis-aligned box colliders, ray and line casts, sphere
// overlaps and moving rigidbodies, with only the members that the scripts, the example and the
// tests call.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        /// <summary>
        /// The distance along a unit direction at which the ray enters the collider. A ray that
        /// starts inside does not hit it.
        /// </summary>
        internal abstract bool Cast(Vector3 origin, Vector3 direction, out float distance);

        internal abstract bool Overlaps(Vector3 center, float radius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        Vector3 Min
        {
            get { return transform.position + center - size / 2; }
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 min = Min;
            Vector3 max = min + size;
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (direction[i] == 0)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        far = float.NegativeInfinity;
                    }
                    continue;
                }
                float a = (min[i] - origin[i]) / direction[i];
                float b = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            distance = near;
            return near >= 0 && near <= far;
        }

        internal override bool Overlaps(Vector3 point, float radius)
        {
            Vector3 min = Min;
            Vector3 max = min + size;
            Vector3 nearest = new Vector3(Math.Max(min.x, Math.Min(point.x, max.x)), Math.Max(min.y, Math.Min(point.y, max.y)), Math.Max(min.z, Math.Min(point.z, max.z)));
            return (nearest - point).sqrMagnitude <= radius * radius;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Collision
    {
        public Collider collider;
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Engine.Active<Collider>().Where(c => c.Overlaps(position, radius)).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, direction, maxDistance, out hitInfo, ~0, null);
        }

        public static bool Linecast(Vector3 start, Vector3 end)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, ~0);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Cast(start, end - start, (end - start).magnitude, out hitInfo, layerMask, null);
        }

        /// <summary>
        /// The nearest hit within maxDistance on a collider whose layer is in the mask, leaving out
        /// the colliders of one object.
        /// </summary>
        internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit, int layerMask, GameObject leaveOut)
        {
            hit = new RaycastHit { distance = Mathf.Infinity };
            Vector3 unit = direction.normalized;
            foreach (Collider c in Engine.Active<Collider>())
            {
                float distance;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.gameObject != leaveOut && c.Cast(origin, unit, out distance) && distance <= maxDistance && distance < hit.distance)
                {
                    hit.collider = c;
                    hit.distance = distance;
                    hit.point = origin + unit * distance;
                }
            }
            return hit.collider != null;
        }
    }

    /// <summary>
    /// A body of mass 1. A non-kinematic body moves every frame; where its path crosses a
    /// collider that isn't its own it stops there and gets OnCollisionEnter.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
        Collider touching;

        /// <summary>
        /// A force in Unity's default mode, applied over one 0.02 s physics step.
        /// </summary>
        public void AddForce(Vector3 force)
        {
            if (!isKinematic)
            {
                velocity = velocity + force * 0.02f;
            }
        }

        internal void Step(float deltaTime)
        {
            if (isKinematic)
            {
                return;
            }
            if (useGravity)
            {
                velocity.y -= 9.81f * deltaTime;
            }
            Vector3 move = velocity * deltaTime;
            RaycastHit hit;
            if (!Physics.Cast(transform.position, move, move.magnitude, out hit, ~0, gameObject))
            {
                transform.position = transform.position + move;
                touching = null;
                return;
            }
            transform.position = transform.position + move.normalized * Math.Max(0, hit.distance - 0.001f);
            velocity = Vector3.zero;
            if (hit.collider != touching)
            {
                touching = hit.collider;
                gameObject.SendMessage("OnCollisionEnter", new Collision { collider = hit.collider });
            }
        }
    }
}
