// Stand-in for UnityEngine.Rigidbody (Unity engine): a plain body that keeps its velocity; forces change the
// velocity, and each fixed step (see PhysicsWorld) moves it by its velocity, with gravity and drag; it stops at
// static colliders and sleeps after 0.4 s at rest (a kinematic body is always asleep). No other solving.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 _velocity, _angularVelocity;
        bool _isKinematic;
        internal bool sleeping;
        float _stillTime;

        public Rigidbody() => PhysicsWorld.Add(this);

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public float sleepThreshold { get; set; } = 0.005f;
        public RigidbodyConstraints constraints { get; set; }
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        public bool isKinematic
        {
            get => _isKinematic;
            set { if (_isKinematic && !value) sleeping = false; _isKinematic = value; }
        }
        public Vector3 velocity
        {
            get => _velocity;
            set { _velocity = value; if (value != Vector3.zero) sleeping = false; }
        }
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void MovePosition(Vector3 p) => position = p;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (_isKinematic) return;
            velocity = _velocity + Change(force, mode);
            sleeping = false;
        }

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            float m = mass > 0 ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return f * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / m;
                default: return f;
            }
        }

        public void Sleep() { _velocity = _angularVelocity = Vector3.zero; sleeping = true; _stillTime = 0f; }
        public void WakeUp() => sleeping = false;
        // As in PhysX, a kinematic body is asleep unless driven to a target (MovePosition), which no caller waits on.
        public bool IsSleeping() => sleeping || _isKinematic;

        // One fixed step: gravity, drag, constraints, then the move.
        internal void Step(float dt)
        {
            if (_isKinematic || sleeping || !gameObject.activeInHierarchy) return;
            if (useGravity) _velocity += Physics.gravity * dt;
            _velocity *= Mathf.Clamp01(1f - drag * dt);
            _angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) _velocity.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) _velocity.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) _velocity.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) _angularVelocity.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) _angularVelocity.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) _angularVelocity.z = 0;
            if (_velocity != Vector3.zero) transform.position += _velocity * dt;
            float w = _angularVelocity.magnitude;
            if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, _angularVelocity / w) * transform.rotation;
        }

        // Run after contacts are resolved: like PhysX, a body sleeps once its energy has stayed below the threshold
        // for 0.4 s (so not at the top of a jump, where it is still for a moment).
        internal void SleepCheck(float dt)
        {
            if (_isKinematic || sleeping || !gameObject.activeInHierarchy) return;
            _stillTime = 0.5f * (_velocity.sqrMagnitude + _angularVelocity.sqrMagnitude) < sleepThreshold ? _stillTime + dt : 0f;
            if (_stillTime >= 0.4f - 1e-4f) Sleep();
        }
    }

    public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16,
        FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
    }
}
