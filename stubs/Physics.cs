// Stand-in for the Unity engine's physics (UnityEngine), written from what these scripts call so that
// they run on .NET. Not Unity's code, no physics engine: each collider is a sphere around its object,
// a rigidbody moves by its velocity and gravity while it is unconstrained.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += mode == ForceMode.Impulse ? force : force * Time.deltaTime;
    }

    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class Collision
    {
        internal Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.GetComponent<Rigidbody>();
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public class RaycastHit
    {
        public Transform transform;
        public float distance;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>().Where(b => b.constraints == RigidbodyConstraints.None))
            {
                body.velocity += gravity * deltaTime;
                body.transform.position += body.velocity * deltaTime;
            }
            Collider[] all = Object.FindObjectsOfType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if (all[i].gameObject != all[j].gameObject &&
                        (all[i].transform.position - all[j].transform.position).magnitude < all[i].radius + all[j].radius)
                        now.Add((all[i], all[j]));
            // Enter messages go to every new pair, with or without a Rigidbody, and no Stay or
            // Exit messages are sent; Unity needs a Rigidbody on one of the two and also sends
            // Stay and Exit.
            foreach ((Collider a, Collider b) in now.Where(p => !touching.Contains(p)))
            {
                bool trigger = a.isTrigger || b.isTrigger;
                Send(a.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision { collider = b });
                Send(b.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision { collider = a });
            }
            touching = now;
        }

        static void Send(GameObject g, string message, object other)
        {
            foreach (MonoBehaviour script in g.components.OfType<MonoBehaviour>().ToList()) script.Send(message, other);
        }

        // The nearest collider that the ray enters within the distance.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = null;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Vector3 toCentre = c.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float apart = toCentre.magnitude * toCentre.magnitude - along * along;
                float enter = along - (float)System.Math.Sqrt(c.radius * c.radius - apart);
                if (apart <= c.radius * c.radius && enter >= 0 && enter <= maxDistance && (hit == null || enter < hit.distance))
                    hit = new RaycastHit { transform = c.transform, distance = enter };
            }
            return hit != null;
        }
    }
}
