// Stand-in for Unity Standard Assets' image effects (UnityStandardAssets.ImageEffects): PostEffectsBase keeps whether
// the effect is supported and builds materials from shaders; SunShafts keeps its settings. Nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;

        public virtual bool CheckResources() => isSupported;

        /// <summary>
        /// This stub ignores needDepth and always reports support. The Standard Assets version
        /// checks the graphics device for image effect and depth texture support, and it can turn
        /// the effect off.
        /// </summary>
        protected bool CheckSupport(bool needDepth)
        {
            isSupported = true;
            return isSupported;
        }

        protected Material CheckShaderAndCreateMaterial(Shader shader, Material material)
        {
            if (shader == null)
            {
                Debug.LogError(name + ": no shader given to " + GetType().Name);
                isSupported = false;
                return null;
            }
            if (material != null && material.shader == shader) return material;
            return new Material(shader);
        }

        protected void ReportAutoDisable()
        {
            Debug.LogWarning(name + ": " + GetType().Name + " is not supported and turns itself off");
            enabled = false;
        }
    }

    public class SunShafts : PostEffectsBase
    {
        public enum SunShaftsResolution { Low, Normal }
        public enum ShaftsScreenBlendMode { Screen }

        public SunShaftsResolution resolution;
        public ShaftsScreenBlendMode screenBlendMode;
        public int radialBlurIterations;
        public Color sunThreshold;
        public float sunShaftBlurRadius;
        public float sunShaftIntensity;
        public float maxRadius;
        public bool useDepthTexture;
        public Shader sunShaftsShader;
        public Shader simpleClearShader;
    }
}
