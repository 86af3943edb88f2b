/*
 * Renders a fullscreen fog pass over the camera image, taking its colors from a Gradient baked
 * into a 256-by-1 texture. Every instance shares that one static texture. OnEnable and OnValidate
 * refill it through UpdateGradient, which creates the texture when it is missing and writes the
 * samples with UpdateGradientTexture. Each frame, OnRenderImage checks the shader and material and
 * builds world-space frustum corner rays. It then packs the height, distance and built-in scene
 * fog settings into material vectors, picks a pass from the two fog toggles and draws it with
 * CustomGraphicsBlit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;

namespace Rendering.ColorCorrection
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("Rendering/Gradient Fog")]
    [ImageEffectAllowedInSceneView]
    public class GradientFog : PostEffectsBase
    {
		private static Texture2D _globalGradientTex;
        [Tooltip("Apply distance-based fog?")]
        public bool distanceFog = true;
        [Tooltip("Distance fog is based on radial distance from camera when checked")]
        public bool useRadialDistance;
        [Tooltip("Apply height-based fog?")]
        public bool heightFog = true;
        [Tooltip("Fog top Y coordinate")]
        public float height = 1.0f;
        /// <summary>
        /// Halved before it reaches the shader, so the default 2 becomes 1 in _HeightParams.w.
        /// </summary>
        [Range(0.001f, 10.0f)]
        public float heightDensity = 2.0f;
        /// <summary>
        /// Negated and clamped at zero in _DistanceParams.x, so 5 becomes -5 and any negative value
        /// becomes 0.
        /// </summary>
        [Tooltip("Push fog away from the camera by this amount")]
        public float startDistance;

        public Gradient gradient;

        public Shader fogShader;
        private Material _fogMaterial;

        private const int GRADIENT_RESOLUTION = 256;

		/// <summary>
		/// Creates the shared texture only when it is absent, then overwrites all of its pixels
		/// from the given gradient.
		/// </summary>
		public static void UpdateGradient(Gradient grad)
		{
			if (_globalGradientTex == null || _globalGradientTex.Equals(null))
            {
				_globalGradientTex = InitializeTexture();
            }

			UpdateGradientTexture(_globalGradientTex, grad);
        }

		private static Texture2D InitializeTexture()
		{
			return new Texture2D(GRADIENT_RESOLUTION, 1, TextureFormat.ARGB32, false);
		}

		public static void UpdateGradientTexture(Texture2D tex, Gradient grad)
		{
			Color[] colors = new Color[GRADIENT_RESOLUTION];
			for (int i = 0; i < GRADIENT_RESOLUTION; i++)
			{
				// Sample positions run from 0 to 255/256, so pixel 128 gets the color at 0.5 and
				// the last pixel gets the color at about 0.996 rather than 1.
				colors[i] = grad.Evaluate(i/(float)GRADIENT_RESOLUTION);
			}
			
			tex.wrapMode = TextureWrapMode.Clamp;
			tex.SetPixels(colors);
			tex.Apply(false);
		}

        private void OnEnable()
        {
			// Each enable replaces the shared texture with a new one and then fills it from this
			// instance's gradient.
			_globalGradientTex = InitializeTexture();
			UpdateGradient(gradient);
        }

        private void OnDisable()
        {
			_runningInstances.RemoveAll(p => p == this);
        }

        /// <summary>
        /// Editor callback on inspector changes; it rebuilds the texture through OnEnable only when
        /// the texture is null, then refills it.
        /// </summary>
        public void OnValidate()
        {
			OnDisable();

			if (_globalGradientTex == null)
                OnEnable();

			UpdateGradient(gradient);
        }

        public override bool CheckResources()
        {
            CheckSupport(true);

            _fogMaterial = CheckShaderAndCreateMaterial(fogShader, _fogMaterial);

            if (!isSupported)
                ReportAutoDisable();
            return isSupported;
        }

        [ImageEffectOpaque]
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Texture2D tex = GetCurrentGradientTexture();
            // The gradient texture is fetched before this check; if resources fail or both fog
            // kinds are off, the source is copied through unchanged.
            if (!CheckResources() || (!distanceFog && !heightFog))
            {
                Graphics.Blit(source, destination); // do nothing
                return;
            }
            Camera cam = GetComponent<Camera>();
			
            // Transform camera's frustum corners from camera space (-z = forward) 
            // to world space direction vectors.
            Transform camtr = cam.transform;
            float nearClip = cam.nearClipPlane;
            float farClip = cam.farClipPlane;
            float fov = cam.fieldOfView;
            float aspectRatio = cam.aspect;
            Matrix4x4 frustumCorners = Matrix4x4.identity;

            float fovWHalf = fov*0.5f;

            // Half-extents of the near plane: with fov 60 and near 0.3, toTop is about 0.3 × tan
            // 30° ≈ 0.173 along up, and toRight is that times the aspect.
            Vector3 toRight = camtr.right*nearClip*Mathf.Tan(fovWHalf*Mathf.Deg2Rad)*aspectRatio;
            Vector3 toTop = camtr.up*nearClip*Mathf.Tan(fovWHalf*Mathf.Deg2Rad);
			
            Vector3 topLeft = (camtr.forward*nearClip - toRight + toTop);
            // Length of the ray to a far-plane corner, found by scaling the near-plane corner
            // distance by far/near; each corner ray is normalized and set to this length.
            float camScale = topLeft.magnitude*farClip/nearClip;

            topLeft.Normalize();
            topLeft *= camScale;
			
            Vector3 topRight = (camtr.forward*nearClip + toRight + toTop);
            topRight.Normalize();
            topRight *= camScale;
			
            Vector3 bottomRight = (camtr.forward*nearClip + toRight - toTop);
            bottomRight.Normalize();
            bottomRight *= camScale;
			
            Vector3 bottomLeft = (camtr.forward*nearClip - toRight - toTop);
            bottomLeft.Normalize();
            bottomLeft *= camScale;
			
            // Row order is top-left, top-right, bottom-right, bottom-left, which matches the z
            // values 0 to 3 given to those vertices in CustomGraphicsBlit.
            frustumCorners.SetRow(0, topLeft);
            frustumCorners.SetRow(1, topRight);
            frustumCorners.SetRow(2, bottomRight);
            frustumCorners.SetRow(3, bottomLeft);
			
            // Setup shader constants
            var camPos = camtr.position;
            // Camera height above the fog top: with the camera at y 0.5 and height 1, fh is -0.5
            // and fhs is 1, while any camera above the top gives fhs 0.
            float fh = camPos.y - height;
            float fhs = fh <= 0 ? 1.0f : 0.0f;

            _fogMaterial.SetMatrix("_FrustumCornersWS", frustumCorners);
            _fogMaterial.SetVector("_CameraWS", camPos);
            _fogMaterial.SetVector("_HeightParams", new Vector4(height, fh, fhs, heightDensity*0.5f));
            _fogMaterial.SetVector("_DistanceParams", new Vector4(-Mathf.Max(startDistance, 0.0f), 0, 0, 0));

            _fogMaterial.SetTexture("_Ramp", tex);

            // Setup built-in fog
            var fogMode = RenderSettings.fogMode;
            var fogDensity = RenderSettings.fogDensity;
            var fogStart = RenderSettings.fogStartDistance;
            var fogEnd = RenderSettings.fogEndDistance;
            bool useBuiltin = fogMode == FogMode.Linear;
            float diff = useBuiltin ? fogEnd - fogStart : 0.0f;
            // Avoids dividing by zero when start equals end or fog is not linear; in those cases
            // both linear terms become 0.
            float invDiff = Mathf.Abs(diff) > 0.0001f ? 1.0f/diff : 0.0f;

            // For linear fog the last two terms make -invDiff*d + fogEnd*invDiff equal (end -
            // d)/(end - start): with start 10 and end 50 they are -0.025 and 1.25, giving 1 at
            // distance 10 and 0 at 50.
            _fogMaterial.SetVector("_SceneFogParams", new Vector4(
                fogDensity*1.2011224087f, // density / sqrt(ln(2))
                fogDensity*1.4426950408f, // density / ln(2)
                useBuiltin ? -invDiff : 0.0f,
                useBuiltin ? fogEnd*invDiff : 0.0f
            ));
            _fogMaterial.SetVector("_SceneFogMode", new Vector4((int)fogMode, useRadialDistance ? 1 : 0, 0, 0));

            int pass = 0;
            // The case with both toggles off returned earlier, so the final else always means
            // height fog only.
            if (distanceFog && heightFog)
                pass = 0; // distance + height
            else if (distanceFog)
                pass = 1; // distance only
            else
                pass = 2; // height only

            CustomGraphicsBlit(source, destination, _fogMaterial, pass);
        }

        private Texture2D GetCurrentGradientTexture()
        {
            return _globalGradientTex;
        }

        /// <summary>
        /// Draws a screen-covering quad into dest with the chosen pass and source as _MainTex;
        /// pushing and popping the matrix keeps the ortho projection from affecting later drawing.
        /// </summary>
        static void CustomGraphicsBlit(RenderTexture source, RenderTexture dest, Material fxMaterial, int passNr)
        {
            RenderTexture.active = dest;

            fxMaterial.SetTexture("_MainTex", source);

            GL.PushMatrix();
            GL.LoadOrtho(); // Note: z value of vertices don't make a difference because we are using ortho projection

            fxMaterial.SetPass(passNr);

            GL.Begin(GL.QUADS);

            GL.MultiTexCoord2(0, 0.0f, 0.0f);
            GL.Vertex3(0.0f, 0.0f, 3.0f); // BL

            GL.MultiTexCoord2(0, 1.0f, 0.0f);
            GL.Vertex3(1.0f, 0.0f, 2.0f); // BR

            GL.MultiTexCoord2(0, 1.0f, 1.0f);
            GL.Vertex3(1.0f, 1.0f, 1.0f); // TR

            GL.MultiTexCoord2(0, 0.0f, 1.0f);
            GL.Vertex3(0.0f, 1.0f, 0.0f); // TL

            GL.End();
            GL.PopMatrix();
        }

        private static List<GradientFog> _runningInstances = new List<GradientFog>();
    }
}
