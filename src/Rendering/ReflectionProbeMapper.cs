/*
 * Keeps a ReflectionProbe's settings in this component's serialized fields and rebuilds the probe
 * from them. OnEnable finds or adds the probe, copies every field into it, switches it to a custom
 * texture and marks it as not saved, so the fields are what persists. In edit mode Update copies
 * the probe's settings back into the fields each frame, so changes made on the probe are kept.
 * SwitchWeather swaps the probe's custom texture for the one listed for a weather.
 */
using System;
using System.Linq;
using Director.Activator;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using Util;
using World;


namespace Rendering
{
    [ExecuteInEditMode]
    public class ReflectionProbeMapper : MonoBehaviour
    {
        public ReflectionProbe CurrentReflectionProbe
        {
            get { return _reflectionProbe; }
        }
        
        /// <summary>
        /// Per-weather textures; the first entry also serves as the fallback.
        /// </summary>
        [DisableInEditorMode]
        public WeatherProbeTextures[] WeatherProbeTextures;

        //Factory Settings

        [DisableInEditorMode]
        public int Importance;
        [DisableInEditorMode]
        public float Intensity;
        [DisableInEditorMode]
        public bool BoxProjection;
        [DisableInEditorMode]
        public float BlendDistance;
        [DisableInEditorMode]
        public Vector3 BoxSize;
        [DisableInEditorMode]
        public Vector3 BoxOffset;
        [DisableInEditorMode]
        public int Resolution;
        [DisableInEditorMode]
        public bool HDR;
        [DisableInEditorMode]
        public float ShadowDistance;
        [DisableInEditorMode]
        public ReflectionProbeClearFlags ClearFlags;
        [DisableInEditorMode]
        public Color backgroundColor;
        [DisableInEditorMode]
        public int CullingMask;
        [DisableInEditorMode]
        public float NearClipPlane;
        [DisableInEditorMode]
        public float FarClipPlane;
        [DisableInEditorMode]
        public string Id;


        private ReflectionProbe _reflectionProbe;
        

        public void OnEnable()
        {
            // Generated once and then kept with the serialized fields: a GUID string with its
            // dashes removed.
            if (string.IsNullOrEmpty(Id))
            {
                Id = Guid.NewGuid().ToString().Replace("-", string.Empty);
            }

            _reflectionProbe = GetComponent<ReflectionProbe>();
            if (_reflectionProbe == null)
            {
                _reflectionProbe = gameObject.AddComponent<ReflectionProbe>();
            }

            _reflectionProbe.importance = Importance;
            _reflectionProbe.intensity = Intensity;
            _reflectionProbe.boxProjection = BoxProjection;
            _reflectionProbe.blendDistance = BlendDistance;
            _reflectionProbe.size = BoxSize;
            _reflectionProbe.center = BoxOffset;
            _reflectionProbe.resolution = Resolution;
            _reflectionProbe.hdr = HDR;
            _reflectionProbe.shadowDistance = ShadowDistance;
            _reflectionProbe.clearFlags = ClearFlags;
            _reflectionProbe.backgroundColor = backgroundColor;
            _reflectionProbe.cullingMask = CullingMask;
            _reflectionProbe.nearClipPlane = NearClipPlane;
            _reflectionProbe.farClipPlane = FarClipPlane;
            // Custom mode makes the probe use customBakedTexture, which SwitchWeather sets.
            _reflectionProbe.mode = ReflectionProbeMode.Custom;

            // The probe is rebuilt from the fields on every enable, so it is not written into the
            // scene or build.
            _reflectionProbe.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;

            // Applies the current weather's texture straight away when there is one.
            if (Director.Manuscriptor.GetCurrentWeather() != null)
            {
                SwitchWeather(Director.Manuscriptor.GetCurrentWeather());
            }
        }

        private void ExtractReflectionProbeData()
        {
            Importance     = _reflectionProbe.importance;
            Intensity      = _reflectionProbe.intensity;
            BoxProjection  = _reflectionProbe.boxProjection;
            BlendDistance  = _reflectionProbe.blendDistance;
            BoxSize        = _reflectionProbe.size;
            BoxOffset      = _reflectionProbe.center;
            Resolution     = _reflectionProbe.resolution;
            HDR            = _reflectionProbe.hdr;
            ShadowDistance = _reflectionProbe.shadowDistance;
            ClearFlags     = _reflectionProbe.clearFlags;
            backgroundColor = _reflectionProbe.backgroundColor;
            CullingMask    = _reflectionProbe.cullingMask;
            NearClipPlane  = _reflectionProbe.nearClipPlane;
            FarClipPlane   = _reflectionProbe.farClipPlane;
        }

        private void Update()
        {
            // Runs only in edit mode; at runtime the fields stay as loaded.
            if (!Application.isPlaying)
            {
                ExtractReflectionProbeData();
            }
        }

        /// <summary>
        /// Falls back to the first entry when the match has no Weather, and does nothing when no
        /// list is set. If the chosen entry has no texture, the probe keeps its current one.
        /// </summary>
        public void SwitchWeather(WeatherTime newWeather)
        {
            if (WeatherProbeTextures == null) return;
            WeatherProbeTextures weatherTexture = WeatherProbeTextures.FirstOrDefault(p => p.Weather == newWeather);
            if (weatherTexture.Weather == null && WeatherProbeTextures.Length > 0)
            {
                weatherTexture = WeatherProbeTextures[0];
            }

            if (weatherTexture.Texture != null)
            {
                _reflectionProbe.customBakedTexture = weatherTexture.Texture;
            }
        }
    }
}
