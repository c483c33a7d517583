// Stand-in for Unity's physics, kept plain: rigidbodies move by velocity and drag (no gravity, no
// collision response); sphere and axis-aligned box colliders report when they begin to overlap.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float drag, angularDrag = 0.05f, mass = 1f;
        public bool isKinematic;
        Vector3 force, torque;

        public void AddForce(Vector3 f) => force += f;
        public void AddTorque(Vector3 t) => torque += t;
        /// <summary>A push away from pos that falls off linearly to nothing at radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 pos, float radius)
        {
            Vector3 d = transform.position - pos;
            float k = 1f - d.magnitude / radius;
            if (k > 0f) force += d.normalized * explosionForce * k;
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity = (velocity + force / mass * dt) * Mathf.Clamp01(1f - drag * dt);
                angularVelocity = (angularVelocity + torque / mass * dt) * Mathf.Clamp01(1f - angularDrag * dt);
                transform.position += velocity * dt;
                float a = angularVelocity.magnitude;
                if (a > 0f) transform.rotation = Quaternion.AngleAxis(a * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
            force = torque = Vector3.zero;
        }
    }

    public class PhysicMaterial : Object { }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial material;
        public Vector3 center;
        internal Vector3 worldCenter => transform.position + transform.rotation * center;
        /// <summary>How far a point lies outside the collider.</summary>
        internal abstract float Distance(Vector3 p);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// Unlike Unity, which scales a sphere collider's radius by the object's largest scale
        /// axis, this stub ignores the transform's scale.
        /// </summary>
        internal override float Distance(Vector3 p) => Mathf.Clamp((p - worldCenter).magnitude - radius, 0f, float.MaxValue);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal Vector3 min => worldCenter - size / 2;
        internal Vector3 max => worldCenter + size / 2;
        internal override float Distance(Vector3 p) =>
            (p - new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z))).magnitude;
    }

    public struct ContactPoint { public Vector3 point; }

    public class Collision
    {
        public GameObject gameObject;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Collider[] All() => Object.FindObjectsOfType<Collider>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            All().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Distance(position) < radius).ToArray();

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider s) return b.Distance(s.worldCenter) < s.radius;
            if (b is SphereCollider) return Overlap(b, a);
            var x = (BoxCollider)a;
            var y = (BoxCollider)b;
            return x.min.x < y.max.x && y.min.x < x.max.x && x.min.y < y.max.y && y.min.y < x.max.y && x.min.z < y.max.z && y.min.z < x.max.z;
        }

        internal static void Step(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(dt);
            Collider[] all = All();
            Rigidbody[] bodies = all.Select(c => c.GetComponent<Rigidbody>()).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject || (!bodies[i] && !bodies[j]) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    // Only the first overlapping step is reported: unlike Unity, this stub never
                    // sends OnTriggerStay, OnTriggerExit, OnCollisionStay or OnCollisionExit.
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.SendAll(a.gameObject, "OnTriggerEnter", b);
                        Engine.SendAll(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Vector3 va = bodies[i]?.velocity ?? Vector3.zero, vb = bodies[j]?.velocity ?? Vector3.zero;
                        // Unity reports contact points on the colliders' surfaces; this stub gives
                        // one point halfway between the two centers.
                        var contact = new[] { new ContactPoint { point = (a.worldCenter + b.worldCenter) / 2 } };
                        Engine.SendAll(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, relativeVelocity = va - vb, contacts = contact });
                        Engine.SendAll(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject, relativeVelocity = vb - va, contacts = contact });
                    }
                }
            touching = now;
        }
    }
}
