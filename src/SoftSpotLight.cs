/*
 * Draws a spot light as a five-vertex pyramid mesh through a per-camera command buffer that runs
 * after lighting, with an optional depth shadow map rendered by a camera on the same object. Init
 * builds the proxy material, the pyramid and a tiny mesh whose bounds are copied from the pyramid,
 * so the MeshRenderer's visibility decides when OnWillRenderObject fires for a camera. Each such
 * call refills that camera's buffer with light parameters and a draw of the pyramid. It re-renders
 * the shadow map first only when WantsNewShadowMap was set by init, an inspector edit or a
 * transform change. The static SoftPointLight.IsRenderingLight flag and the Shadowmap-format check
 * keep the shadow camera's own render from re-entering this path.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.Water;
using Util;

[ExecuteInEditMode]
public class SoftSpotLight : MonoBehaviour
{
    /// <summary>
    /// None skips shadows; ShadowMap makes the shadow camera render depth into _shadowTexture,
    /// which the command buffer binds for compare sampling.
    /// </summary>
    public enum SpotLightShadow { None, ShadowMap, }

    [Range(0, 8)] public float Intensity = 1f;
    public float Range = 8f;
    /// <summary>
    /// Replaces Range for the bounds pass, the shadow far plane and the shader radius when
    /// IsProjectingRange is set; see CalculateProjectedRange.
    /// </summary>
    [HideIf("HideProjectedRange")] public float ProjectedRange = 8f;
    public bool IsProjectingRange = false;
    /// <summary>
    /// x is the camera distance where fading starts and y where it reaches zero; main cameras
    /// beyond y skip the draw. Example: (5, 10) with a camera 7.5 units away gives atten 1 - 2.5 /
    /// 5 = 0.5.
    /// </summary>
    [MinMaxSlider(1, 100, true)] public Vector2 VisibleDistance = new Vector2(5, 10);
    public SoftPointLight.FadeIndoor WorldFade;
    /// <summary>
    /// Seconds for _currentWorldFade to cross the whole 0 to 1 span; Update clamps it to at least
    /// 0.01.
    /// </summary>
    [HideIf("HideFade"), Range(0.05f, 5f), Indent(1)] public float FadeTime = 0.2f;
    [Range(1, 179)] public float Angle = 40;
    public Color Color = Color.white;
    public Texture2D Cookie;
    [Range(0, 1)] public float SpecularStrength = 1f;
    [Range(0, 1)] public float MinimumAttenuation = 0f;
    public SpotLightShadow Shadow;
    [HideIf("HideShadowMap"), Indent(1)] public LayerMask ShadowMask = -1;
    [HideIf("HideShadowMap"), Indent(1), Range(0, 1)] public float ShadowStrength = 1f;
    [HideIf("HideShadowMap"), Indent(1)] public float ShadowBias = 0.01f;
    [HideIf("HideShadowMap"), Indent(1)] public float ShadowNormalBias = 0.4f;
    [HideIf("HideShadowMap"), Indent(1)] public float ShadowOffset = 1e-6f;
    /// <summary>
    /// Owned by this component: Init recreates it when shadows are on and destroys it when they are
    /// off, and OnDisable destroys it.
    /// </summary>
    [HideIf("HideShadowMap"), Indent(1)] public RenderTexture _shadowTexture;

    /// <summary>
    /// The full-size pyramid recorded into the command buffer; its bounds are also copied onto
    /// _sourceMesh.
    /// </summary>
    private Mesh _RenderBounds;
    private bool _initilized = false;
    private Material _proxyMaterial;
    /// <summary>
    /// Assigned to the MeshFilter: the pyramid shrunk by 1e-5 so it draws almost nothing, but given
    /// the pyramid's bounds so culling follows the light volume.
    /// </summary>
    private Mesh _sourceMesh;
    private MeshFilter _meshFilter;
    /// <summary>
    /// Either a Camera already on this object or one added hidden and disabled; it renders only
    /// through Render() in UpdateShadowMap, and since it shares the light's transform its
    /// worldToCameraMatrix is the light's view.
    /// </summary>
    private Camera _shadowCamera;
    private static CameraEvent kCameraEvent = CameraEvent.AfterLighting;
    /// <summary>
    /// One buffer per camera that has rendered this light, attached at kCameraEvent; Cleanup
    /// detaches them from their cameras.
    /// </summary>
    private Dictionary<Camera, CommandBuffer> _cameras = new Dictionary<Camera, CommandBuffer>();
    private Shader _shadowCasterShader;
    /// <summary>
    /// Multiplier from 0 to 1 applied to the attenuation sent to the shader; Update moves it toward
    /// 1 or 0.
    /// </summary>
    private float _currentWorldFade;
    private MeshRenderer _meshRenderer;
    public Shader ProxyShader;
    /// <summary>
    /// These members are looked up by name from the HideIf attributes above, so renaming them
    /// breaks those inspector conditions.
    /// </summary>
    public bool HideProjectedRange { get { return !IsProjectingRange; } }

    public bool HideFade
    {
        get { return WorldFade == SoftPointLight.FadeIndoor.AlwaysVisible; }
    }

    private bool HideShadowMap()
    {
        return Shadow != SpotLightShadow.ShadowMap;
    }

    /// <summary>
    /// Set on init, inspector edits and transform moves; cleared by UpdateShadowMap once a new
    /// depth render is made.
    /// </summary>
    private bool WantsNewShadowMap { get; set; }

    private void Start()
    {
        if(!Init())
        {
            return;
        }
    }

    /// <summary>
    /// Returns at once when already built; OnEnable clears _initilized to force a full rebuild. The
    /// code uses GetComponent results for MeshFilter and MeshRenderer, and ProxyShader, without
    /// null checks, so all must be present.
    /// </summary>
    private bool Init()
    {
        if (_initilized)
        {
            return true;
        }

        _shadowCamera = GetComponent<Camera>();
        if(_shadowCamera == null)
        {
            _shadowCamera = gameObject.AddComponent<Camera>();
            _shadowCamera.hideFlags = HideFlags.HideAndDontSave;
            _shadowCamera.enabled = false;
        }

        _proxyMaterial = new Material(ProxyShader);
        _proxyMaterial.hideFlags = HideFlags.HideAndDontSave;
        _meshFilter = GetComponent<MeshFilter>();

        if (_RenderBounds == null)
        {
            _RenderBounds = new Mesh();
        }

        // The first pass builds the pyramid at the projected range and recalculates bounds; the
        // second rebuilds it at Range and uploads it, so the drawn mesh ends at Range.
        RefreshConeMesh(true);

        RefreshConeMesh(false);

        if (_sourceMesh == null)
        {
            _sourceMesh = new Mesh();
            // Built only once per enable: each vertex is scaled by 1e-5, so a corner 8 units out
            // ends 0.00008 away, while bounds are set separately.
            _sourceMesh.vertices = _RenderBounds.vertices.Select(v => v * 1e-5f).ToArray();
            _sourceMesh.triangles = _RenderBounds.triangles;
            _sourceMesh.UploadMeshData(false);
        }
        _meshFilter.hideFlags = HideFlags.NotEditable;
        _meshFilter.sharedMesh = _sourceMesh;
        _meshRenderer = GetComponent<MeshRenderer>();
        _meshRenderer.hideFlags = HideFlags.NotEditable;

        // Replacement shader the shadow camera uses for every object it renders in
        // UpdateShadowMap.
        _shadowCasterShader = Shader.Find("Hidden/ShadowCasterMH");

        UpdateMeshesAndBounds();
        _initilized = true;

        // Shadows on: allocate a fresh map and request a render on the next SetUpCommandBuffer;
        // shadows off: release any leftover texture.
        if (Shadow == SpotLightShadow.ShadowMap)
        {
            RecreateShadowMap();
            WantsNewShadowMap = true;
        }
        else if (_shadowTexture != null)
        {
            DestroyShadowMap();
        }

        return true;
    }

    /// <summary>
    /// Builds a square-based pyramid with its apex at the origin and four base corners at z =
    /// range, each offset by tan(Angle / 2) * range. Example: Angle 40 and range 8 give tan(20°) *
    /// 8 ≈ 2.91, so corners at (±2.91, ±2.91, 8).
    /// </summary>
    private void RefreshConeMesh(bool doBounds)
    {
        float projectedRange = doBounds ? CalculateProjectedRange() : Range;
        float yEdge = Mathf.Abs(Mathf.Tan(Mathf.Deg2Rad * Angle * .5f) * projectedRange);
        float xEdge = 0;

        Vector3[] vertices = new Vector3[5];
        vertices[0] = Vector3.zero;
        var range = new Vector3(yEdge + xEdge, yEdge, projectedRange);
        vertices[1] = range;
        vertices[2] = Vector3.Scale(range, new Vector3(-1, 1, 1));
        vertices[3] = Vector3.Scale(range, new Vector3(-1, -1, 1));
        vertices[4] = Vector3.Scale(range, new Vector3(1, -1, 1));

        // Six triangles of three indices: four sides from the apex, then two closing the base.
        var triangles = new int[18]; // fill the triangle index array.
        CreateTriangle(0, triangles, 0, 1, 2);
        CreateTriangle(1, triangles, 0, 2, 3);
        CreateTriangle(2, triangles, 0, 3, 4);
        CreateTriangle(3, triangles, 0, 4, 1);
        // These last two triangles cover the base quad made of corners 1 to 4.
        CreateTriangle(4, triangles, 1, 3, 2);
        CreateTriangle(5, triangles, 1, 4, 3);

        _RenderBounds.vertices = vertices;
        _RenderBounds.triangles = triangles;

        // Only the bounds pass recalculates bounds and copies them to _sourceMesh; the other pass
        // uploads with false, keeping the vertices readable for Init's copy.
        if (doBounds)
        {
            _RenderBounds.RecalculateBounds();
            UpdateMeshesAndBounds();
        }
        else
        {
            _RenderBounds.UploadMeshData(false);
        }
    }

    private void CreateTriangle(int triangleIndex, int[] triangles, int i1, int i2, int i3)
    {
        triangles[(triangleIndex * 3) + 0] = i1;
        triangles[(triangleIndex * 3) + 1] = i2;
        triangles[(triangleIndex * 3) + 2] = i3;
    }

    /// <summary>
    /// Does nothing until _sourceMesh exists, as during the first Init's bounds pass.
    /// </summary>
    private void UpdateMeshesAndBounds()
    {
        if (_sourceMesh != null)
        {
            _sourceMesh.bounds = _RenderBounds.bounds;
        }
    }

    /// <summary>
    /// Clearing the flag makes Init rebuild material, meshes and shadow map on every enable, after
    /// OnDisable destroyed the meshes.
    /// </summary>
    public void OnEnable()
    {
        
        _initilized = false;
        Init();
    }

    /// <summary>
    /// Any inspector change rebuilds the light, requests a new shadow render and reruns both
    /// pyramid passes so Angle and range edits take effect.
    /// </summary>
    private void OnValidate()
    {
        OnEnable();
        WantsNewShadowMap = true;
        RefreshConeMesh(true);
        RefreshConeMesh(false);
    }

    /// <summary>
    /// In edit mode buffers are detached from their cameras; in play mode they are only emptied and
    /// stay attached for reuse. Meshes and shadow map are destroyed in both cases, with deferred
    /// Destroy while playing and DestroyImmediate in the editor.
    /// </summary>
    private void OnDisable()
    {
        if(!Application.isPlaying)
        {
            Cleanup();
        }
        else
        {
            foreach(var kvp in _cameras)
            {
                if(kvp.Value != null)
                {
                    kvp.Value.Clear();
                }
            }
        }

        if (_meshFilter != null && _sourceMesh != null)
        {
            _meshFilter.sharedMesh = null;
            if (Application.isPlaying)
            {
                Destroy(_sourceMesh);
            }
            else
            {
                DestroyImmediate(_sourceMesh);
            }
            _sourceMesh = null;
        }
        if (_RenderBounds != null)
        {
            if (Application.isPlaying)
            {
                Destroy(_RenderBounds);
            }
            else
            {
                DestroyImmediate(_RenderBounds);
            }
            _RenderBounds = null;
        }
        DestroyShadowMap();
    }

    private void OnDestroy()
    {
        if (_proxyMaterial != null)
        {
            DestroyImmediate(_proxyMaterial);
        }
        Cleanup();
    }

    /// <summary>
    /// Detaches each buffer from its camera, skipping destroyed cameras, then forgets them so the
    /// next render creates fresh buffers.
    /// </summary>
    private void Cleanup()
    {
        foreach (var kvp in _cameras)
        {
            if (kvp.Key != null && kvp.Value != null)
            {
                kvp.Key.RemoveCommandBuffer(kCameraEvent, kvp.Value);
            }
        }
        _cameras.Clear();
    }

    /// <summary>
    /// A moved or rotated light invalidates the shadow map; hasChanged is reset here so one move
    /// triggers one re-render.
    /// </summary>
    private void Update()
    {
        if(transform.hasChanged)
        {
            transform.hasChanged = false;
            WantsNewShadowMap = true;
        }

        if(WorldFade == SoftPointLight.FadeIndoor.AlwaysVisible)
        {
            _currentWorldFade = 1f;
        }
        else
        {
            int visInt = Rendering.InsideLightZone.IsInside || !Application.isPlaying ? 1 : 0; // always 1 when not playing
            // Per-frame step as a share of the full span. Example: FadeTime 0.2 at 60 fps gives
            // 0.0167 / 0.2 ≈ 0.083, so a full fade takes about 12 frames.
            float fadeOverSec = Time.deltaTime / Mathf.Max(FadeTime, 0.01f);
            _currentWorldFade = Mathf.MoveTowards(_currentWorldFade, visInt, fadeOverSec);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "spotlight gizmo", true);
        // Replaces HideAndDontSave on the shadow camera, making it visible but read-only in the
        // inspector whenever gizmos draw.
        _shadowCamera.hideFlags = HideFlags.NotEditable;

    }

    private void OnDrawGizmosSelected()
    {
        if (Shadow == SpotLightShadow.ShadowMap)
        {
            Gizmos.color = new Color(0.9f, 0.3f, 0.3f, 1.0f);
        }
        else
        {
            Gizmos.color = new Color(0.8f, 0.8f, 0.4f, 1.0f);
        }
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        // The frustum uses aspect 1 and reaches Range, not the projected range.
        Gizmos.DrawFrustum (Vector3.zero, Angle, Range, 0, 1);
    }

    /// <summary>
    /// Empties every buffer so cameras stop drawing the light while its bounds are off-screen;
    /// OnWillRenderObject refills them once it is seen again.
    /// </summary>
    private void OnBecameInvisible()
    {
        foreach (var kvp in _cameras)
        {
            kvp.Value.Clear();
        }
    }

    /// <summary>
    /// Called for each camera that sees the tiny bounds mesh; it returns early while a shadow
    /// camera itself is rendering.
    /// </summary>
    private void OnWillRenderObject()
    {
        if (InsideShadowmapCameraRender())
            return;

        if(!Init())
        {
            return;
        }

        SetUpCommandBuffer();
    }

    private void SetUpCommandBuffer()
    {
        // Set while UpdateShadowMap renders the shadow camera, so that render does not rebuild
        // buffers.
        if(SoftPointLight.IsRenderingLight)
        {
            return;
        }
        var t = this.transform;
        var modelTransform = t.up;
        var pos = t.position;
        // The shadow camera copies the cone: fov equal to Angle, square aspect and far plane at
        // the projected range, so its matrices match the pyramid.
        _shadowCamera.fieldOfView = Angle;

        _shadowCamera.aspect = 1f;
        _shadowCamera.nearClipPlane = 0.1f;
        _shadowCamera.farClipPlane = CalculateProjectedRange();
        // w holds 1 / range, e.g. 0.125 for range 8.
        var lightPositionRange = new Vector4(pos.x, pos.y, pos.z, 1f / CalculateProjectedRange());
        Shader.DisableKeyword("SHADOWS_DEPTH");

        Camera cam = Camera.current;

        var camDistToLight = Vector3.Distance(transform.position, cam.transform.position);

        CommandBuffer buf = null;
        // First time a camera is seen: create a buffer named after the object's path, attach it
        // and turn on the camera's depth texture; later calls clear and refill that same buffer.
        if (!_cameras.ContainsKey(cam))
        {
            buf = new CommandBuffer();
            buf.name = gameObject.FullPath();
            _cameras[cam] = buf;

            cam.AddCommandBuffer(kCameraEvent, buf);
            cam.depthTextureMode |= DepthTextureMode.Depth;
        }
        else
        {
            buf = _cameras[cam];
            buf.Clear();
        }

        bool ismain = cam.CompareTag("Player") || cam.CompareTag("MainCamera");
        if (ismain)
        {
            // OPTIM: skip rendering point light if it's far away or too transparent to be visible
            // Only when rendering main camera because of shadows and reflection we'd get weird effects in those renders.
            if (camDistToLight > VisibleDistance.y || _currentWorldFade < 0.001f)
                return;
        }

        // The shadow render is skipped while PlanarReflection.SkipRendering is set, leaving
        // WantsNewShadowMap set so it runs on a later call.
        if (WantsNewShadowMap && !PlanarReflection.SkipRendering)
        {
            UpdateShadowMap(lightPositionRange);
        }

        // w is 1 / range², e.g. 1 / 64 = 0.015625 for range 8.
        buf.SetGlobalVector("_LightPos", new Vector4(pos.x, pos.y, pos.z, 1f / (CalculateProjectedRange() * CalculateProjectedRange())));
        buf.SetGlobalVector("_LightPositionRange", lightPositionRange);
        buf.SetGlobalVector("unity_ShadowFadeCenterAndType", new Vector4(pos.x, pos.y, pos.z, 1));
        // x shadow strength, z 1 / far plane, w near plane of the shadow camera.
        buf.SetGlobalVector("_LightShadowData", new Vector4(ShadowStrength, 0f, 1f / _shadowCamera.farClipPlane, _shadowCamera.nearClipPlane));
        buf.SetGlobalVector("_LightAxis", new Vector4(modelTransform.x, modelTransform.y, modelTransform.z, 0));
        buf.SetGlobalFloat("_LightAsQuad", 0f);
        buf.SetGlobalFloat("_LightRadius", CalculateProjectedRange());
        // Color is multiplied by Intensity and a fixed 1.5, alpha included: white at Intensity 1
        // sends (1.5, 1.5, 1.5, 1.5).
        buf.SetGlobalVector("_LightColor", Color * Intensity * 1.5f);
        buf.SetGlobalFloat("_LightSpecStrength", SpecularStrength);
        buf.SetGlobalFloat("_ShadowOffset", ShadowOffset);
        float atten = 0f;
        float temp = (camDistToLight - VisibleDistance.x);
        if (temp < 0f)
        {
            // inside min distance, no attenuation
            atten = 1f;
        }
        else if (camDistToLight > VisibleDistance.y)
        {
            // further than max, full attenuation
            atten = 0f;
        }
        else
        {
            // in the interval of VisibleDistance - do a linear interpolation
            atten = 1f - temp / (VisibleDistance.y - VisibleDistance.x);
        }
        // z combines distance and world fade, e.g. atten 0.5 with _currentWorldFade 0.4 gives 0.2;
        // y passes MinimumAttenuation.
        buf.SetGlobalVector("_AttenuationSettings", new Vector4(0f, MinimumAttenuation, atten * _currentWorldFade, 0f));
        buf.EnableShaderKeyword("SPOT");
        if (Shadow == SpotLightShadow.ShadowMap)
        {
            buf.EnableShaderKeyword("SHADOWS_DEPTH");
            buf.SetGlobalTexture("_ShadowMapTexture", _shadowTexture);
            // Makes the bound shadow map sample as a depth comparison.
            buf.SetShadowSamplingMode(BuiltinRenderTextureType.CurrentActive, ShadowSamplingMode.CompareDepths);
        }
        else
        {
            buf.DisableShaderKeyword("SHADOWS_DEPTH");
        }

        UpdateWorldToLight(buf);

        // Without a Cookie, _LightTexture0 keeps whatever global value was last set.
        if (Cookie != null)
        {
            buf.SetGlobalTexture("_LightTexture0", Cookie);
        }

        if (cam.allowHDR)
            buf.EnableShaderKeyword("UNITY_HDR_ON");
        else
            buf.DisableShaderKeyword("UNITY_HDR_ON");

        // The camera's depth mode is forced to Depth around the draw and then put back to its
        // value on entry.
        var depthOld = cam.depthTextureMode;
        cam.depthTextureMode = DepthTextureMode.Depth;
        Matrix4x4 mat = Matrix4x4.TRS(t.position, t.rotation, Vector3.one);
        Matrix4x4 coneScale = Matrix4x4.Scale(Vector3.one);

        // Cameras whose name contains "Scene" get the light only with HDR on; all others always
        // get the draw.
        if(!cam.name.Contains("Scene") || cam.allowHDR)
        {
            buf.DrawMesh(_RenderBounds, mat * coneScale, _proxyMaterial, 0, 0);
        }
        

        cam.depthTextureMode = depthOld;
    }

    private float CalculateProjectedRange()
    {
        return IsProjectingRange ? ProjectedRange : Range;
    }

    /// <summary>
    /// unity_WorldToLight is a cone-matching perspective times the shadow camera's view matrix;
    /// unity_WorldToShadow2 is the shadow camera's GPU-adjusted projection times the light's
    /// world-to-local matrix.
    /// </summary>
    private void UpdateWorldToLight(CommandBuffer buf)
    {
        Matrix4x4 projBias = Matrix4x4.Perspective(Angle, 1f, 0.1f, CalculateProjectedRange());
        Matrix4x4 worldToLight = projBias * _shadowCamera.worldToCameraMatrix;
        buf.SetGlobalMatrix("unity_WorldToLight", worldToLight);

        Matrix4x4 worldToLocalMat = transform.worldToLocalMatrix;
        Matrix4x4 scaleOffsetMat = GL.GetGPUProjectionMatrix(Matrix4x4.Perspective(_shadowCamera.fieldOfView, 1f, _shadowCamera.nearClipPlane, _shadowCamera.farClipPlane), true);
        // Local space looks along +z while the projection expects a view looking down -z, so z is
        // negated before the world-to-local matrix is applied.
        scaleOffsetMat *= Matrix4x4.Scale(new Vector3(1, 1, -1));
        buf.SetGlobalMatrix("unity_WorldToShadow2", scaleOffsetMat * worldToLocalMat);
    }

    /// <summary>
    /// Renders depth from the light into _shadowTexture with the replacement shader; the global
    /// keyword and bias are set only for this render, and IsRenderingLight is raised around
    /// Render() to block re-entry.
    /// </summary>
    private void UpdateShadowMap(Vector4 lightPositionRange)
    {
        if (Shadow == SpotLightShadow.ShadowMap)
        {
            WantsNewShadowMap = false;
            _shadowCamera.depthTextureMode = DepthTextureMode.None;
            _shadowCamera.cullingMask = (int)ShadowMask;
            _shadowCamera.allowHDR = true; // create a 'RFloat' shadowmap buffer, so we store depth where it's supposed to be, not a percentage to camera clear depth (see Unity bug 683663)
            Shader.EnableKeyword("SHADOWS_DEPTH");
            Shader.SetGlobalVector("_LightPositionRange", lightPositionRange);

            // x is twice ShadowBias and z is ShadowNormalBias: the defaults give (0.02, 0, 0.4).
            Shader.SetGlobalVector("unity_LightShadowBias", new Vector4(ShadowBias * 2f, 0.0f, ShadowNormalBias));
            _shadowCamera.clearFlags = CameraClearFlags.Depth;
            _shadowCamera.backgroundColor = Color.white;
            _shadowCamera.SetReplacementShader(_shadowCasterShader, string.Empty);

            _shadowCamera.useOcclusionCulling = true;
            _shadowCamera.renderingPath = RenderingPath.Forward;
            SoftPointLight.IsRenderingLight = true;
            if (_shadowTexture == null)
            {
                RecreateShadowMap();
            }
            _shadowCamera.Render();
            SoftPointLight.IsRenderingLight = false;
            Shader.DisableKeyword("SHADOWS_DEPTH");
        }
    }

    private void RecreateShadowMap()
    {
        DestroyShadowMap();

        // 512 square unless quality shadow resolution is VeryHigh, then 1024; the Shadowmap format
        // is what InsideShadowmapCameraRender checks for.
        int res = 512;
        if (QualitySettings.shadowResolution == ShadowResolution.VeryHigh)
        {
            res = 1024;
        }

        _shadowTexture = new RenderTexture(res, res, 24, RenderTextureFormat.Shadowmap);
        _shadowTexture.dimension = TextureDimension.Tex2D;
        _shadowTexture.useMipMap = false;
        _shadowTexture.Create();

        _shadowCamera.targetTexture = _shadowTexture;
    }

    /// <summary>
    /// With no texture this only clears the field.
    /// </summary>
    private void DestroyShadowMap()
    {
        if (_shadowTexture != null)
        {
            _shadowTexture.Release();
            if (Application.isPlaying)
            {
                Destroy(_shadowTexture);
            }
            else
            {
                DestroyImmediate(_shadowTexture, true);
            }
        }
        _shadowTexture = null;
    }

    /// <summary>
    /// Any camera rendering into a Shadowmap-format target counts, not just this light's.
    /// </summary>
    private bool InsideShadowmapCameraRender()
    {
        var cur = Camera.current;
        var target = cur.targetTexture;
        if(target != null && target.format == RenderTextureFormat.Shadowmap)
        {
            return true;
        }
        return false;
    }
    
}
