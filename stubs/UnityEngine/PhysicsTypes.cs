// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies, joints and physics records. Not the real engine.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    // Bits 1-3 freeze the position's x, y, z; bits 4-6 the rotation's.
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }
    public enum ConfigurableJointMotion { Locked, Free }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public PhysicMaterial(string name) { this.name = name; }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial sharedMaterial;
        public PhysicMaterial material { get => sharedMaterial; set => sharedMaterial = value; }

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World axis-aligned box around the collider.
        public virtual Bounds bounds => Box(Vector3.zero, Vector3.one);

        // World AABB of a local box (center, size) under the transform's position, rotation and scale.
        protected Bounds Box(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            Vector3 h = Vector3.Scale(size, s) * 0.5f;
            Vector3 e = Abs(r * new Vector3(h.x, 0, 0)) + Abs(r * new Vector3(0, h.y, 0)) + Abs(r * new Vector3(0, 0, h.z));
            return new Bounds(t.position + r * Vector3.Scale(center, s), e * 2);
        }
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        protected float MaxScale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds => Box(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds => new Bounds(Box(center, Vector3.zero).center, Vector3.one * (2 * radius * MaxScale));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public int direction = 1;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.one * (2 * radius);
                s[direction] = Math.Max(height, 2 * radius);
                return Box(center, s);
            }
        }
    }

    // A flat ground at the transform's height over the terrain's size (10 deep so nothing falls through).
    public class TerrainCollider : Collider
    {
        public override Bounds bounds
        {
            get
            {
                TerrainData d = GetComponent<Terrain>()?.terrainData;
                Vector3 size = d != null ? d.size : new Vector3(1000, 0, 1000), p = transform.position;
                Bounds b = new Bounds();
                b.SetMinMax(p - new Vector3(0, 10, 0), p + new Vector3(size.x, 0, size.z));
                return b;
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        internal Vector3 v, w, acc, dv, angAcc, dw, p;
        internal Quaternion r;
        internal Vector3? movePos;
        internal float still;

        public Vector3 velocity { get => v; set { v = value; still = 0; } }
        public Vector3 angularVelocity { get => w; set { w = value; still = 0; } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 position) { movePos = position; still = 0; }
        public void WakeUp() { still = 0; }
        // Asleep once it has been nearly still for half a second.
        public bool IsSleeping() => still >= 0.5f;

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            still = 0;
            float m = mass > 0 ? mass : 1;
            if (mode == ForceMode.Force) acc += force / m;
            else if (mode == ForceMode.Acceleration) acc += force;
            else if (mode == ForceMode.Impulse) dv += force / m;
            else dv += force;
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);

        // Inertia taken as that of a solid box of the body's collider bounds.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            still = 0;
            float m = mass > 0 ? mass : 1, i = m * Math.Max(ColliderBounds(out _).size.sqrMagnitude / 12f, 0.01f);
            if (mode == ForceMode.Force) angAcc += torque / i;
            else if (mode == ForceMode.Acceleration) angAcc += torque;
            else if (mode == ForceMode.Impulse) dw += torque / i;
            else dw += torque;
        }

        // Falls off linearly with the distance to the nearest point of the body's colliders, to zero at
        // radius; pushes from the explosion (lowered by upwardsModifier) through their center.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
        {
            Bounds b = ColliderBounds(out bool any);
            Vector3 c = any ? b.center : transform.position;
            float dist = any ? Mathf.Sqrt(b.SqrDistance(explosionPosition)) : Vector3.Distance(c, explosionPosition);
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float k = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
            Vector3 dir = (c - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            if (dir == Vector3.zero) dir = Vector3.up;
            AddForce(dir * (explosionForce * k), mode);
        }

        Bounds ColliderBounds(out bool any)
        {
            Bounds b = new Bounds(transform.position, Vector3.zero);
            any = false;
            foreach (Collider c in GetComponents<Collider>())
            {
                if (!c.enabled || c.isTrigger) continue;
                if (any) b.Encapsulate(c.bounds); else b = c.bounds;
                any = true;
            }
            return b;
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
        public Vector3 anchor, connectedAnchor;
        public bool autoConfigureConnectedAnchor = true, enableCollision;
    }

    // Holds its body to the connected body (or to the world without one): they move as one.
    public class FixedJoint : Joint { }

    // Pulls the anchors together with spring and damper while they are farther apart than
    // maxDistance (or minDistance, whichever is larger), pushes them apart inside minDistance.
    public class SpringJoint : Joint
    {
        public float spring = 10, damper = 0.2f, minDistance, maxDistance;
    }

    // Holds its settings only.
    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free, yMotion = ConfigurableJointMotion.Free, zMotion = ConfigurableJointMotion.Free,
            angularXMotion = ConfigurableJointMotion.Free, angularYMotion = ConfigurableJointMotion.Free, angularZMotion = ConfigurableJointMotion.Free;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : collider != null ? collider.transform : null;
            }
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public Collider collider;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider?.transform;
    }
}
