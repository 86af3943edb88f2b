// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine): what OnCollisionEnter/Exit receive, made
// by the physics stand-in from the two colliders' overlapping bounds.
using System;

namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float separation { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Collision() => contacts = new ContactPoint[0];

        // For the receiver `self`: the other collider, and one contact at the middle of the overlap.
        internal Collision(Collider self, Collider other, bool withContact)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            var mine = self.attachedRigidbody;
            relativeVelocity = (mine != null ? mine.velocity : Vector3.zero) - (rigidbody != null ? rigidbody.velocity : Vector3.zero);
            contacts = withContact ? new[] { Contact(self, other) } : new ContactPoint[0];
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }

        static ContactPoint Contact(Collider self, Collider other)
        {
            Bounds a = self.WorldBounds(), b = other.WorldBounds();
            Vector3 mn = Vector3.Max(a.min, b.min), mx = Vector3.Min(a.max, b.max);
            var depth = mx - mn;
            int axis = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
            var n = Vector3.zero;
            n[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
            // Unlike Unity, whose contacts come from the colliders' real shapes, this normal
            // always lies along one box axis. That axis is the one with the least overlap, so
            // depths (0.2, 1, 1) pick x. Its sign points toward this collider's side.
            return new ContactPoint { point = (mn + mx) * 0.5f, normal = n, separation = -Math.Max(depth[axis], 0f), thisCollider = self, otherCollider = other };
        }
    }
}
