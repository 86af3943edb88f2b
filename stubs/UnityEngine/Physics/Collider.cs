// Stand-in for UnityEngine.Collider and its box, sphere and capsule shapes (Unity engine): plain shapes whose
// world bounds (an axis-aligned box from size/center/radius and the transform) the physics stand-in tests.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        protected Collider() => PhysicsWorld.Add(this);

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        public Rigidbody attachedRigidbody => go == null ? null : go.GetComponentInParent<Rigidbody>();

        internal bool live => !destroyed && enabled && go != null && go.activeInHierarchy;

        // Empty when disabled or inactive, as in Unity.
        public Bounds bounds => live ? WorldBounds() : new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);

        /// <summary>
        /// Every query and contact test in this stub uses only this axis-aligned world box, so a
        /// sphere or capsule acts as the box around it, unlike Unity, which tests the exact shape.
        /// </summary>
        internal abstract Bounds WorldBounds();

        // World box of a local box (center, half size) through the transform's matrix.
        internal Bounds Box(Vector3 localCenter, Vector3 half)
        {
            var m = transform.localToWorldMatrix;
            var c = m.MultiplyPoint3x4(localCenter);
            var e = new Vector3(
                Math.Abs(m.m00) * half.x + Math.Abs(m.m01) * half.y + Math.Abs(m.m02) * half.z,
                Math.Abs(m.m10) * half.x + Math.Abs(m.m11) * half.y + Math.Abs(m.m12) * half.z,
                Math.Abs(m.m20) * half.x + Math.Abs(m.m21) * half.y + Math.Abs(m.m22) * half.z);
            return new Bounds(c, e * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() => Box(center, size * 0.5f);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds WorldBounds()
        {
            var s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0 = X, 1 = Y, 2 = Z axis.
        public int direction { get; set; } = 1;
        internal override Bounds WorldBounds()
        {
            var half = Vector3.one * radius;
            half[direction] = Math.Max(height * 0.5f, radius);
            return Box(center, half);
        }
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }
}
