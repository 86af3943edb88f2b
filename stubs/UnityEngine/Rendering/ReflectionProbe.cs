// Stand-in for UnityEngine.ReflectionProbe (Unity engine): a plain component that keeps its settings and textures.
// Nothing is rendered.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class ReflectionProbe : Behaviour
    {
        public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
        public ReflectionProbeClearFlags clearFlags { get; set; } = ReflectionProbeClearFlags.Skybox;
        public Texture customBakedTexture { get; set; }
        public Texture bakedTexture { get; set; }
        public RenderTexture realtimeTexture { get; set; }
        public Texture texture => mode == ReflectionProbeMode.Custom ? customBakedTexture : mode == ReflectionProbeMode.Realtime ? realtimeTexture : bakedTexture;
        public int importance { get; set; } = 1;
        public float intensity { get; set; } = 1f;
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public Vector3 center { get; set; }
        public int resolution { get; set; } = 128;
        public bool boxProjection { get; set; }
        public float blendDistance { get; set; } = 1f;
        public bool hdr { get; set; } = true;
        public float shadowDistance { get; set; } = 100f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public int cullingMask { get; set; } = -1;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        /// <summary>
        /// Empty in this stub, so no setting changes; Unity's Reset puts all probe parameters back
        /// to their defaults.
        /// </summary>
        public void Reset() { }
    }
}
