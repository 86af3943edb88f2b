// Stand-in for UnityEngine.ParticleSystem, its modules and enums (Unity engine): a plain component that keeps its
// settings (the module structs write back to their system) and its play state: Play sets isPlaying until Stop,
// time runs with the game clock while playing, and, as in Unity, a system whose object is deactivated is stopped
// and cleared, and one with playOnAwake plays when its object is (re)activated. No particles are simulated.
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemScalingMode { Hierarchy, Local }
    public enum ParticleSystemCurveMode { Constant }
    public enum ParticleSystemGradientMode { Color }

    public sealed class ParticleSystem : Component
    {
        struct MainData
        {
            public float duration, simulationSpeed, gravityModifierMultiplier;
            public bool loop, playOnAwake;
            public MinMaxCurve startLifetime, startSpeed, startSize;
            public MinMaxGradient startColor;
            public ParticleSystemScalingMode scalingMode;
            public int maxParticles;
        }
        struct EmissionData { public bool enabled; public MinMaxCurve rateOverTime; }

        MainData _main = new MainData
        {
            duration = 5f, simulationSpeed = 1f, loop = true, playOnAwake = true, startLifetime = 5f, startSpeed = 5f,
            startSize = 1f, startColor = Color.white, maxParticles = 1000, scalingMode = ParticleSystemScalingMode.Local,
            gravityModifierMultiplier = 1f
        };
        EmissionData _emission = new EmissionData { enabled = true, rateOverTime = 10f };

        bool _playing, _paused, _seenActive;
        float _elapsed, _resumedAt;
        int _count;

        /// <summary>
        /// Activation changes are noticed only when some member calls Sync. An object turned off
        /// and on again between two calls therefore goes unseen here, whereas Unity stops and
        /// clears the system at each deactivation and, with playOnAwake, plays it again on
        /// reactivation.
        /// </summary>
        void Sync()
        {
            bool active = gameObject != null && gameObject.activeInHierarchy;
            if (!active)
            {
                if (_playing || _paused || _count > 0) { _playing = _paused = false; _elapsed = 0f; _count = 0; }
                _seenActive = false;
            }
            else if (!_seenActive)
            {
                _seenActive = true;
                if (_main.playOnAwake && !_playing) { _playing = true; _paused = false; _elapsed = 0f; _resumedAt = Time.time; }
            }
        }

        float Raw => _elapsed + (_playing ? (Time.time - _resumedAt) * _main.simulationSpeed : 0f);

        public bool isPlaying { get { Sync(); return _playing; } }
        public float time
        {
            get
            {
                Sync();
                float raw = Raw;
                if (_main.duration <= 0f) return 0f;
                return _main.loop ? raw % _main.duration : Mathf.Min(raw, _main.duration);
            }
            set { Sync(); _elapsed = Mathf.Max(0f, value); _resumedAt = Time.time; }
        }

        ParticleSystem[] Family(bool withChildren) =>
            withChildren ? new[] { this }.Concat(GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this)).ToArray() : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in Family(withChildren))
            {
                p.Sync();
                if (p._playing) continue;
                if (!p._paused) { p._elapsed = 0f; p._count = 0; }
                p._playing = true; p._paused = false; p._resumedAt = Time.time;
            }
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var p in Family(withChildren))
            {
                p.Sync();
                p._playing = p._paused = false;
                p._elapsed = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p._count = 0;
            }
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var p in Family(withChildren)) { p.Sync(); p._count = 0; } }
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        /// <summary>
        /// fixedTimeStep is ignored here. Unity, when it is true, advances the simulation in steps
        /// of Time.fixedDeltaTime.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (var p in Family(withChildren))
            {
                p.Sync();
                float start = restart ? 0f : p.Raw;
                p._elapsed = start + t * p._main.simulationSpeed;
                p._playing = false; p._paused = true;
            }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// This MainModule exposes only playOnAwake, while Unity's also sets duration, loop,
        /// simulationSpeed and the start values. The duration of 5, the looping and the speed of 1
        /// that time and Simulate read therefore always keep their initial values here.
        /// </summary>
        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public bool playOnAwake { get => _ps._main.playOnAwake; set => _ps._main.playOnAwake = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public MinMaxCurve rateOverTime { get => _ps._emission.rateOverTime; set => _ps._emission.rateOverTime = value; }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMax { get; set; }

            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMax = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMax { get; set; }

            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMax = color; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
