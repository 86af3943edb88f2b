// Stand-in for UnityEngine.ParticleSystem, its modules and enums (Unity engine): a plain component that keeps its
// settings (the module structs write back to their system) and its play state: Play sets isPlaying until Stop,
// time runs with the game clock while playing, and, as in Unity, a system whose object is deactivated is stopped
// and cleared, and one with playOnAwake plays when its object is (re)activated. No particles are simulated.
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 7, Circle = 10, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18, Sprite = 19, SpriteRenderer = 20 }

    public sealed class ParticleSystem : Component
    {
        struct MainData
        {
            public float duration, simulationSpeed, gravityModifierMultiplier;
            public bool loop, prewarm, playOnAwake, useUnscaledTime;
            public MinMaxCurve startDelay, startLifetime, startSpeed, startSize, startRotation, gravityModifier;
            public MinMaxGradient startColor;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode;
            public ParticleSystemStopAction stopAction;
            public int maxParticles;
        }
        struct EmissionData { public bool enabled; public MinMaxCurve rateOverTime, rateOverDistance; }
        struct ShapeData { public bool enabled; public ParticleSystemShapeType shapeType; public float radius, angle, arc; public Vector3 position, rotation, scale; }
        struct OverLifetimeData { public bool enabled; public MinMaxCurve x, y, z, size; public MinMaxGradient color; }
        struct NoiseData { public bool enabled; public MinMaxCurve strength; public float frequency; public int octaveCount; }

        MainData _main = new MainData
        {
            duration = 5f, simulationSpeed = 1f, loop = true, playOnAwake = true, startLifetime = 5f, startSpeed = 5f,
            startSize = 1f, startColor = Color.white, maxParticles = 1000, scalingMode = ParticleSystemScalingMode.Local,
            gravityModifierMultiplier = 1f
        };
        EmissionData _emission = new EmissionData { enabled = true, rateOverTime = 10f };
        ShapeData _shape = new ShapeData { enabled = true, shapeType = ParticleSystemShapeType.Cone, radius = 1f, angle = 25f, arc = 360f, scale = Vector3.one };
        OverLifetimeData _color, _size = new OverLifetimeData { size = 1f }, _velocity;
        NoiseData _noise = new NoiseData { strength = 1f, frequency = 0.5f, octaveCount = 1 };

        bool _playing, _paused, _seenActive;
        float _elapsed, _resumedAt;
        int _count;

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
        public bool isEmitting { get { Sync(); return _playing && _emission.enabled; } }
        public bool isPaused { get { Sync(); return _paused; } }
        public bool isStopped { get { Sync(); return !_playing && !_paused; } }
        public int particleCount { get { Sync(); return _count; } }
        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }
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
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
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
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            foreach (var p in Family(withChildren))
            {
                p.Sync();
                if (!p._playing) continue;
                p._elapsed = p.Raw; p._playing = false; p._paused = true;
            }
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var p in Family(withChildren)) { p.Sync(); p._count = 0; } }
        public void Simulate(float t) => Simulate(t, true, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true, true);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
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
        public void Emit(int count) { Sync(); _count = Mathf.Clamp(_count + count, 0, _main.maxParticles); }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => Family(withChildren).Any(p => p.isPlaying || p.particleCount > 0);

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public NoiseModule noise => new NoiseModule(this);

        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get => _ps._main.duration; set => _ps._main.duration = value; }
            public bool loop { get => _ps._main.loop; set => _ps._main.loop = value; }
            public bool prewarm { get => _ps._main.prewarm; set => _ps._main.prewarm = value; }
            public bool playOnAwake { get => _ps._main.playOnAwake; set => _ps._main.playOnAwake = value; }
            public bool useUnscaledTime { get => _ps._main.useUnscaledTime; set => _ps._main.useUnscaledTime = value; }
            public MinMaxCurve startDelay { get => _ps._main.startDelay; set => _ps._main.startDelay = value; }
            public MinMaxCurve startLifetime { get => _ps._main.startLifetime; set => _ps._main.startLifetime = value; }
            public MinMaxCurve startSpeed { get => _ps._main.startSpeed; set => _ps._main.startSpeed = value; }
            public MinMaxCurve startSize { get => _ps._main.startSize; set => _ps._main.startSize = value; }
            public MinMaxCurve startRotation { get => _ps._main.startRotation; set => _ps._main.startRotation = value; }
            public MinMaxCurve gravityModifier { get => _ps._main.gravityModifier; set => _ps._main.gravityModifier = value; }
            public MinMaxGradient startColor { get => _ps._main.startColor; set => _ps._main.startColor = value; }
            public float simulationSpeed
            {
                get => _ps._main.simulationSpeed;
                set { var t = _ps.Raw; _ps._main.simulationSpeed = value; _ps._elapsed = t; _ps._resumedAt = Time.time; }
            }
            public ParticleSystemSimulationSpace simulationSpace { get => _ps._main.simulationSpace; set => _ps._main.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => _ps._main.scalingMode; set => _ps._main.scalingMode = value; }
            public ParticleSystemStopAction stopAction { get => _ps._main.stopAction; set => _ps._main.stopAction = value; }
            public int maxParticles { get => _ps._main.maxParticles; set => _ps._main.maxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._emission.enabled; set => _ps._emission.enabled = value; }
            public MinMaxCurve rateOverTime { get => _ps._emission.rateOverTime; set => _ps._emission.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => _ps._emission.rateOverTime.constantMax; set => _ps._emission.rateOverTime.constantMax = value; }
            public MinMaxCurve rateOverDistance { get => _ps._emission.rateOverDistance; set => _ps._emission.rateOverDistance = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem _ps;
            internal ShapeModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._shape.enabled; set => _ps._shape.enabled = value; }
            public ParticleSystemShapeType shapeType { get => _ps._shape.shapeType; set => _ps._shape.shapeType = value; }
            public float radius { get => _ps._shape.radius; set => _ps._shape.radius = value; }
            public float angle { get => _ps._shape.angle; set => _ps._shape.angle = value; }
            public float arc { get => _ps._shape.arc; set => _ps._shape.arc = value; }
            public Vector3 position { get => _ps._shape.position; set => _ps._shape.position = value; }
            public Vector3 rotation { get => _ps._shape.rotation; set => _ps._shape.rotation = value; }
            public Vector3 scale { get => _ps._shape.scale; set => _ps._shape.scale = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem _ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._color.enabled; set => _ps._color.enabled = value; }
            public MinMaxGradient color { get => _ps._color.color; set => _ps._color.color = value; }
        }

        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem _ps;
            internal SizeOverLifetimeModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._size.enabled; set => _ps._size.enabled = value; }
            public MinMaxCurve size { get => _ps._size.size; set => _ps._size.size = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem _ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._velocity.enabled; set => _ps._velocity.enabled = value; }
            public MinMaxCurve x { get => _ps._velocity.x; set => _ps._velocity.x = value; }
            public MinMaxCurve y { get => _ps._velocity.y; set => _ps._velocity.y = value; }
            public MinMaxCurve z { get => _ps._velocity.z; set => _ps._velocity.z = value; }
        }

        public struct NoiseModule
        {
            readonly ParticleSystem _ps;
            internal NoiseModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._noise.enabled; set => _ps._noise.enabled = value; }
            public MinMaxCurve strength { get => _ps._noise.strength; set => _ps._noise.strength = value; }
            public float frequency { get => _ps._noise.frequency; set => _ps._noise.frequency = value; }
            public int octaveCount { get => _ps._noise.octaveCount; set => _ps._noise.octaveCount = value; }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public AnimationCurve curve { get => curveMax; set => curveMax = value; }
            public float curveMultiplier { get; set; }

            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this() { mode = ParticleSystemCurveMode.TwoCurves; curveMultiplier = multiplier; curveMin = min; curveMax = max; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);

            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (curveMax?.Evaluate(time) ?? 0f) * curveMultiplier;
                    case ParticleSystemCurveMode.TwoCurves: return Mathf.Lerp(curveMin?.Evaluate(time) ?? 0f, curveMax?.Evaluate(time) ?? 0f, lerpFactor) * curveMultiplier;
                    default: return constantMax;
                }
            }
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get => colorMax; set => colorMax = value; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }

            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { mode = ParticleSystemGradientMode.TwoGradients; gradientMin = min; gradientMax = max; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);

            public Color Evaluate(float time) => Evaluate(time, 1f);
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient:
                    case ParticleSystemGradientMode.RandomColor: return gradientMax?.Evaluate(time) ?? default;
                    case ParticleSystemGradientMode.TwoGradients: return Color.Lerp(gradientMin?.Evaluate(time) ?? default, gradientMax?.Evaluate(time) ?? default, lerpFactor);
                    default: return colorMax;
                }
            }
        }
    }
}
