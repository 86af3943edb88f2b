// Stand-in for UnityEngine.RenderSettings and FogMode (Unity engine): the scene's fog, ambient and reflection
// settings, kept as set; RenderingStandIn.Reset puts the rendering and audio stand-ins' static state back.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Unity's FogMode also has Exponential, value 2, which this stub leaves out.
    /// </summary>
    public enum FogMode { Linear = 1, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static Cubemap customReflection { get; set; }
        public static float reflectionIntensity { get; set; } = 1f;
        public static int reflectionBounces { get; set; } = 1;
        public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;
        public static int defaultReflectionResolution { get; set; } = 128;
        public static float haloStrength { get; set; } = 0.5f;
        public static float flareStrength { get; set; } = 1f;

        /// <summary>
        /// Not part of Unity's RenderSettings: puts each property above back to the value its
        /// declaration starts with.
        /// </summary>
        internal static void Reset()
        {
            fog = false; fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); fogDensity = 0.01f; fogStartDistance = 0f; fogEndDistance = 300f;
            fogMode = FogMode.ExponentialSquared; ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
            ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f); ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
            ambientIntensity = 1f; ambientMode = AmbientMode.Skybox; skybox = null; sun = null; customReflection = null;
            reflectionIntensity = 1f; reflectionBounces = 1; defaultReflectionMode = DefaultReflectionMode.Skybox;
            defaultReflectionResolution = 128; haloStrength = 0.5f; flareStrength = 1f;
        }
    }

    // The rendering, audio, fog and weather stand-ins' static state back to its start (for Engine.Reset).
    internal static class RenderingStandIn
    {
        internal static void Reset()
        {
            RenderSettings.Reset();
            Shader.ResetGlobals();
            RenderTexture.active = null;
            Gizmos.color = Color.white; Gizmos.matrix = Matrix4x4.identity;
            GL.modelview = Matrix4x4.identity;
            LODGroup.crossFadeAnimationDuration = 0.5f;
            AudioListener.volume = 1f; AudioListener.pause = false;
            VolumetricFogAndMist.VolumetricFog.TargetDistance = 0f; VolumetricFogAndMist.VolumetricFog.DistanceLerpSpeed = 0f;
            UniStormWeatherSystem_C.ResetOverride();
        }
    }
}
