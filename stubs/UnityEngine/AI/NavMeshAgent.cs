// Stand-in for UnityEngine.AI.NavMeshAgent (Unity engine): no navigation mesh; the agent moves its transform
// in a straight line toward its destination at its speed each frame and stops within stoppingDistance.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> _all = new List<NavMeshAgent>();
        static NavMeshAgent() => Engine.AfterUpdate += UpdateAll;
        public NavMeshAgent() => _all.Add(this);

        Vector3 _destination;
        bool _isStopped;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public Vector3 velocity { get; set; }
        public bool hasPath { get; private set; }
        public bool isStopped
        {
            get => _isStopped;
            set { _isStopped = value; if (value) velocity = Vector3.zero; }
        }
        public Vector3 destination
        {
            get => hasPath ? _destination : transform.position;
            set => SetDestination(value);
        }

        /// <summary>
        /// Unity plans the path over later frames (pathPending); this stub has no planning, so it
        /// always takes the target at once and returns true.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            hasPath = true;
            return true;
        }

        static void UpdateAll()
        {
            _all.RemoveAll(a => a.destroyed);
            foreach (var a in _all.ToArray())
                if (!a.destroyed && a.go != null && a.isActiveAndEnabled) a.Move(Time.deltaTime);
        }

        void Move(float dt)
        {
            if (!hasPath || _isStopped || dt <= 0f) { if (!hasPath || _isStopped) velocity = Vector3.zero; return; }
            var pos = transform.position;
            var toTarget = _destination - pos;
            float distance = toTarget.magnitude;
            if (distance <= stoppingDistance || distance < 1e-4f) { velocity = Vector3.zero; return; }
            float step = Mathf.Min(speed * dt, distance - stoppingDistance);
            var dir = toTarget / distance;
            // Velocity is full speed at once, unlike Unity's agent, which speeds up by its
            // acceleration.
            velocity = dir * speed;
            if (updatePosition) transform.position = pos + dir * step;
            var flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }
}
