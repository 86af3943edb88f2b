/*
 * Renders a point light through per-camera command buffers. Each buffer runs after the camera's
 * lighting pass, sets the light's shader globals and draws a sphere proxy with a material built
 * from ProxyShader. Init builds the pieces the light needs: a hidden, disabled camera, the proxy
 * material, a copy of PointLightMesh with very large bounds and, in ShadowMap mode, a cube render
 * texture. OnValidate and OnDisable clear the initialized flag so the next enable or render
 * rebuilds them. Update marks the shadow cubemap dirty when the transform moves and eases the
 * indoor fade value. OnWillRenderObject then re-renders the cubemap if needed and records the draw
 * for the current camera.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.Water;
using Util;
using Random = UnityEngine.Random;
using Rendering;

[ExecuteInEditMode]
public class SoftPointLight : MonoBehaviour
{
    /// <summary>
    /// With Indoor, the fade value follows InsideLightZone.IsInside in play mode; with
    /// AlwaysVisible it stays at 1.
    /// </summary>
    public enum FadeIndoor
    {
        AlwaysVisible,
        Indoor
    }

    public enum PointLightShadow
    {
        None,
        AttenuationPlane,
        ShadowMap
    }
    
    [Range(0.0f, 8.0f)]
    public float Intensity = 1;

    /// <summary>
    /// Flicker only shrinks the radius packed into _LightPos; the drawn sphere is always sized from
    /// Range.
    /// </summary>
    [Range(0.0f, 1f)]
    public float Flicker = 1;
    
    public float Range = 8.0f;

    /// <summary>
    /// Distance fading starts at x and reaches zero at y; player cameras farther than y also skip
    /// the draw entirely.
    /// </summary>
    [MinMaxSlider(1, 100.0f, showFields: true)]
    public Vector2 VisibleDistance = new Vector2(20, 40);

    public FadeIndoor WorldFade;
    
    [HideIf("HideFade")]
    [Indent]
    [Range(0.05f, 5.0f)]
    public float FadeTime = 0.2f;

    [HideInInspector]
    public Mesh Sphere;

    [HideInInspector]
    public Shader ProxyShader;
    
    [HideInInspector]
    public Mesh PointLightMesh;

    public Color Color = Color.white;

    public Cubemap Cookie;

    [Range(0, 1)]
    public float SpecularStrength = 1;
    
    [Range(0,1)]
    public float MinimumAttenuation = 0;

    /// <summary>
    /// Guards Init so it runs once; OnValidate and OnDisable clear it to force a rebuild.
    /// </summary>
    private bool _initilized;
    private Material _proxyMaterial;

    /// <summary>
    /// Per-instance copy of PointLightMesh, so changing its bounds leaves the asset mesh untouched.
    /// </summary>
    private Mesh _sourceMesh;
    
    private MeshFilter _meshFilter;
    private MeshRenderer _renderer;
    
    
    /// <summary>
    /// Used only to render the shadow cubemap; its clip planes also feed _LightShadowData.
    /// </summary>
    private Camera _shadowCamera;
    private Shader _shadowCasterShader;

    [HideIf("HideAttenuation")]
    [Range(0.01f, 3)]
    [Indent]
    public float AttenuationPlaneDistance = 1;

    [HideIf("HideAttenuation")]
    [Indent]
    public Quaternion AttenuationPlaneRotation = Quaternion.identity;

    /// <summary>
    /// Shared by all instances and true only while a cubemap is rendering, so any light drawn by
    /// that render records nothing.
    /// </summary>
    public static bool IsRenderingLight = false;
    private float _currentWorldFade;

    public bool UseAttenuationPlane => Shadow == PointLightShadow.AttenuationPlane;
    private bool HideAttenuation()
    {
      return Shadow != PointLightShadow.AttenuationPlane;
    }
    
    /// <summary>
    /// The local X axis turned by AttenuationPlaneRotation and then by the transform; with the
    /// identity rotation it equals transform.right.
    /// </summary>
    Vector3 AttenuationPlaneNormal
    {
        get { return transform.rotation * AttenuationPlaneRotation * new Vector3(1, 0, 0); }
    }

    public PointLightShadow Shadow;
    [HideIf("HideShadowMap")]
    [Indent]
    public LayerMask ShadowMask = -1;

    bool HideShadowMap()
    {
        return Shadow != PointLightShadow.ShadowMap;
    }

    [HideIf("HideShadowMap")]
    [Indent]
    [Range(0,1)]
    public float ShadowStrength = 1.0f;
    
    [Indent]
    [HideIf("HideShadowMap")] public float ShadowBias = 0.01f;

    [Indent]
    [HideIf("HideShadowMap")] public float ShadowNormalBias = 0.4f;

    [HideIf("HideShadowMap")]
    [Indent]
    public RenderTexture _shadowCubemap;


    private static CameraEvent kCameraEvent = CameraEvent.AfterLighting;
    /// <summary>
    /// One buffer per camera; each buffer is cleared and refilled every time that camera renders
    /// the object.
    /// </summary>
    private Dictionary<Camera, CommandBuffer> _cameras = new Dictionary<Camera, CommandBuffer>();

    public bool HideFade
    {
        get { return WorldFade == FadeIndoor.AlwaysVisible; }
    }

    bool WantsNewCubeMap { get; set; }

    void Start()
    {
        if (!Init()) return;
    }

    private bool Init()
    {
        if (_initilized)
            return true;
        // An existing Camera on the object is reused; otherwise a hidden, disabled one is added,
        // so it renders only on request.
        _shadowCamera = GetComponent<Camera>();
        if (_shadowCamera == null)
        {
            _shadowCamera = gameObject.AddComponent<Camera>();
            _shadowCamera.hideFlags = HideFlags.HideAndDontSave;
            _shadowCamera.enabled = false;
        }

        _proxyMaterial = new Material(ProxyShader);
        _proxyMaterial.hideFlags = HideFlags.HideAndDontSave;

        _meshFilter = GetComponent<MeshFilter>();
        // The copy is only made when none exists; OnDisable destroys it and nulls the field, so
        // re-enabling makes a fresh one.
        if (_sourceMesh == null) _sourceMesh = Instantiate(PointLightMesh);
        _meshFilter.hideFlags = HideFlags.HideInInspector;
        _meshFilter.sharedMesh = _sourceMesh;
        
        _renderer = GetComponent<MeshRenderer>();
        _renderer.hideFlags = HideFlags.HideInInspector;
        
        _shadowCasterShader = Shader.Find("Hidden/ShadowCasterMH");
        
        UpdateMeshesAndBounds();

        // ShadowMap mode gets a new cubemap on every Init, and other modes release any cubemap
        // left over.
        if (Shadow == PointLightShadow.ShadowMap)
        {
            RecreateShadowMap();
            WantsNewCubeMap = true;
        }
        else if (_shadowCubemap)
        {
            DestoryShadowMap();
        }

        _initilized = true;
        // The proxy is sized from position, rotation and Range rather than this scale, but the
        // scale still enters unity_WorldToLight through worldToLocalMatrix.
        transform.localScale = Vector3.one * 0.0001f;
        return true;
    }

    private void UpdateMeshesAndBounds()
    {
        _sourceMesh.bounds = new Bounds(Vector3.zero, Vector3.one * 10000);
    }

    public void OnEnable()
    {
        if (!Init()) return;

    }

    /// <summary>
    /// Any inspector edit forces a full re-init and a fresh shadow render.
    /// </summary>
    void OnValidate()
    {
        _initilized = false;
        OnEnable();
        WantsNewCubeMap = true;
    }

    /// <summary>
    /// In play mode each buffer is emptied first, and Cleanup then detaches them all. The mesh copy
    /// and cubemap are freed, and _initilized is reset so OnEnable rebuilds.
    /// </summary>
    private void OnDisable()
    {
        if (!Application.isPlaying)
        {
            Cleanup();
        }

        else
        {
            foreach (var kv in _cameras)
            {
                if (kv.Value != null)
                {
                    kv.Value.Clear();

                }
            }

        }

        if (_meshFilter != null && _sourceMesh != null)
        {
            _meshFilter.sharedMesh = null;
            // Destroy is not allowed outside play mode, so the editor path uses DestroyImmediate.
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
        
        Cleanup();
        DestoryShadowMap();
        _initilized = false;
    }
    
    void OnDestroy()
    {
        if (_proxyMaterial != null)
            DestroyImmediate(_proxyMaterial);
        Cleanup();
    }

    /// <summary>
    /// Detaches each buffer from its camera, skipping cameras that have since been destroyed, then
    /// forgets all of them.
    /// </summary>
    private void Cleanup()
    {
        foreach (var kv in _cameras)
        {
            if (kv.Key != null && kv.Value != null)
                kv.Key.RemoveCommandBuffer(kCameraEvent, kv.Value);
        }

        _cameras.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        // Resetting hasChanged means only a later move marks the cubemap dirty again.
        if (transform.hasChanged)
        {
            transform.hasChanged = false;
            WantsNewCubeMap = true;
        }


        if (WorldFade == FadeIndoor.AlwaysVisible)
        {
            _currentWorldFade = 1;
        }

        else
        {
            // In the editor the target is always 1. A step of deltaTime/FadeTime crosses from 0 to
            // 1 in FadeTime seconds, e.g. 0.2 s at 60 fps takes about 12 frames.
            var target = InsideLightZone.IsInside || !Application.isPlaying ? 1 : 0;
            var speed = Time.deltaTime / Mathf.Max(FadeTime, 0.01f);
            _currentWorldFade = Mathf.MoveTowards(_currentWorldFade, target, speed);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "pointlight gizmo", true);
        _shadowCamera.hideFlags = HideFlags.HideInInspector;
    }
    
    void OnDrawGizmosSelected()
    {
        if (UseAttenuationPlane)
        {
            var oldM = Gizmos.matrix;
            Gizmos.color = new Color(0.32f, 0.55f, 0.40f, 0.3f);
            // Moves the gizmo space to the plane's centre, AttenuationPlaneDistance along the
            // normal; local X is the normal, so the cubes are thin in X.
            var mat = Matrix4x4.TRS(transform.position + AttenuationPlaneNormal * AttenuationPlaneDistance, transform.rotation * AttenuationPlaneRotation, Vector3.one);
            Gizmos.matrix = mat;
            var pos = Vector3.zero;
            Gizmos.DrawCube(pos, new Vector3(0.001f, 1, 1f));
            Gizmos.DrawLine(new Vector3(0, -0.5f, -0.5f), new Vector3(0, 0.5f, 0.5f));
            Gizmos.DrawLine(new Vector3(0, 0.5f, -0.5f), new Vector3(0, -0.5f, 0.5f));
            Gizmos.DrawWireCube(pos, new Vector3(0.001f, 0.2f, 0.2f));
            // Vector3.left points back along the normal, toward the light's side of the plane.
            Gizmos.DrawRay(Vector3.zero, Vector3.left * 0.2f);
            Gizmos.color = new Color(0.32f, 0.55f, 0.40f, 1.0f);
            Gizmos.DrawSphere(Vector3.left * 0.2f, 0.01f);
            Gizmos.DrawWireCube(pos, new Vector3(0.001f, 1, 1f));
            Gizmos.matrix = oldM;
        }

        if (Shadow == PointLightShadow.ShadowMap)
        {
            Gizmos.color = new Color(0.9f, 0.3f, 0.3f, 1);
        }
        else
        {
            Gizmos.color = new Color(0.8f, 0.8f, 0.4f, 1);
        }

        Gizmos.DrawWireSphere(transform.position, Range);
    }

    void OnWillRenderObject()
    {
        // Skips cameras that render into a Shadowmap-format target.
        if (InsideShadowmapCameraRender())
            return;


        if (!Init()) return;

        SetUpCommandBuffer();
    }

    private void SetUpCommandBuffer()
    {
        // Prevents recording while a cubemap render is in progress.
        if (IsRenderingLight)
            return;
        var cam = Camera.current;
        var cameraDistance = Vector3.Distance(transform.position, cam.transform.position);
        
        var trans = transform;
        var lightAxis = trans.up;
        var position = trans.position;
        // The w component holds the inverse range, e.g. Range 8 gives 0.125.
        var lightPositionRange = new Vector4(position.x, position.y, position.z, 1.0f / Range);
        
        // The global keyword stays off outside UpdateShadowMap, which turns it on only for its own
        // render.
        Shader.DisableKeyword("SHADOWS_CUBE");

        CommandBuffer buffer = null;

        // A camera seen for the first time gets a buffer named after the object path, attached at
        // kCameraEvent, plus a depth texture request. Later frames reuse and clear that buffer.
        if (!_cameras.ContainsKey(cam))
        {
            buffer = new CommandBuffer();
            buffer.name = gameObject.FullPath();
            _cameras[cam] = buffer;
            cam.AddCommandBuffer(kCameraEvent, buffer);
            cam.depthTextureMode |= DepthTextureMode.Depth;
        }
        else
        {
            buffer = _cameras[cam];
            buffer.Clear();
        }
        
        // Returning after the clear leaves an empty buffer attached, so a dim light draws nothing.
        if (Intensity < 0.01f) return;

        // ONLY CULL FOR PLAYER, uggly, but is supposed to render for possible shadowmap?   
        var playerCamera = cam.CompareTag("Player") || cam.CompareTag("MainCamera");
        // Only cameras tagged Player or MainCamera are culled by distance; other cameras still
        // draw.
        if (playerCamera && cameraDistance > VisibleDistance.y)
        {
            return;
        }
        
        // While PlanarReflection.SkipRendering is set, WantsNewCubeMap stays true and the render
        // is retried on a later call.
        if (WantsNewCubeMap && !PlanarReflection.SkipRendering)
        {
            UpdateShadowMap(lightPositionRange);
        }
        
        // constant buffer 
        float lightProxyRadius = Range * Flicker;
        // The w component is the inverse squared proxy radius, e.g. Range 8 with Flicker 0.5 gives
        // 1/16.
        buffer.SetGlobalVector("_LightPos", new Vector4(position.x, position.y, position.z, (1.0f / (lightProxyRadius * lightProxyRadius))));
        buffer.SetGlobalVector("_LightPositionRange", lightPositionRange);
        buffer.SetGlobalVector("unity_ShadowFadeCenterAndType", new Vector4(position.x, position.y, position.z, 1.0f));
        
        // Packs strength, the inverse far plane and the near plane; far equals Range once
        // UpdateShadowMap has run.
        buffer.SetGlobalVector("_LightShadowData", new Vector4(ShadowStrength, 0.0f, 1.0f / _shadowCamera.farClipPlane, _shadowCamera.nearClipPlane));
        buffer.SetGlobalVector("_LightAxis", new Vector4(lightAxis.x, lightAxis.y, lightAxis.z, 0.0f));
        buffer.SetGlobalFloat("_LightAsQuad", 0.0f);
        buffer.SetGlobalFloat("_LightRadius", Range);
        buffer.SetGlobalVector("_LightColor", Color * Intensity);
        buffer.SetGlobalFloat("_LightSpecStrength", SpecularStrength);

        buffer.SetGlobalVector("_AttenuationPlaneNormal", AttenuationPlaneNormal);

        // A negative distance tells the shader that no attenuation plane is in use.
        float attenPlaneDist = UseAttenuationPlane ? AttenuationPlaneDistance : -1;
        float distanceEffect = 0;
        var distanceToCam = cameraDistance - VisibleDistance.x;

        if (distanceToCam < 0)
        {
            distanceEffect = 1;
        }
        else if (cameraDistance > VisibleDistance.y)
        {
            distanceEffect = 0;
        }
        else
        {
            // With VisibleDistance (20, 40), a camera at 30 gets 1 - 10/20 = 0.5, one at 15 gets 1
            // and one at 45 gets 0. The result is then scaled by the world fade.
            distanceEffect = 1 - distanceToCam/((VisibleDistance.y) - VisibleDistance.x);
        }

        buffer.SetGlobalVector("_AttenuationSettings", new Vector4(attenPlaneDist,
            MinimumAttenuation,
            distanceEffect * _currentWorldFade,
            0));

        buffer.EnableShaderKeyword("POINT");
        // Both branches bind _shadowCubemap; only the SHADOWS_CUBE keyword differs.
        if (Shadow == PointLightShadow.ShadowMap)
        {
            buffer.EnableShaderKeyword("SHADOWS_CUBE");
            buffer.SetGlobalTexture("_ShadowMapTexture", _shadowCubemap);
        }
        else
        {
            buffer.DisableShaderKeyword("SHADOWS_CUBE");
            buffer.SetGlobalTexture("_ShadowMapTexture", _shadowCubemap);
        }

        buffer.SetGlobalMatrix("unity_WorldToLight", transform.worldToLocalMatrix);
        if (Cookie != null)
        {
            buffer.SetGlobalTexture("_LightTexture0", Cookie);
            buffer.EnableShaderKeyword("POINT_COOKIE");
        }
        else
        {
            _proxyMaterial.DisableKeyword("POINT_COOKIE");
            buffer.DisableShaderKeyword("POINT_COOKIE");
        }
        
        

        if (cam.allowHDR) buffer.EnableShaderKeyword("UNITY_HDR_ON");
        else
            buffer.DisableShaderKeyword("UNITY_HDR_ON");

        var oldDepthtexturemode = cam.depthTextureMode;
        cam.depthTextureMode = DepthTextureMode.Depth;

        var rot = Matrix4x4.TRS(trans.position, trans.rotation, Vector3.one);
        // Scales Sphere by twice Range, e.g. a factor of 16 for Range 8.
        var scale = Matrix4x4.Scale(Vector3.one * Range * 2f);


        // dont render it twice!
        if (!cam.name.Contains("Scene") || cam.allowHDR)
        {
            buffer.DrawMesh(Sphere, rot * scale, _proxyMaterial, 0, 0);
        }

        cam.depthTextureMode = oldDepthtexturemode;
    }

    /// <summary>
    /// Clears the dirty flag, points the hidden camera along the light's reach with the caster
    /// replacement shader, and renders all six faces into _shadowCubemap. IsRenderingLight is set
    /// during the render so nested renders skip recording.
    /// </summary>
    private void UpdateShadowMap(Vector4 lightPositionRange)
    {
        if (Shadow == PointLightShadow.ShadowMap)
        {
            WantsNewCubeMap = false;
            _shadowCamera.farClipPlane = Range;
            _shadowCamera.depthTextureMode = DepthTextureMode.None;
            _shadowCamera.nearClipPlane = 0.1f;
            _shadowCamera.cullingMask = ShadowMask;
            _shadowCamera.allowHDR = true; 
            Shader.EnableKeyword("SHADOWS_CUBE");
            Shader.SetGlobalVector("_LightPositionRange", lightPositionRange);
            Shader.SetGlobalVector("unity_LightShadowBias", new Vector4( ShadowBias, 0, ShadowNormalBias));
            _shadowCamera.clearFlags = CameraClearFlags.Color;
            // Texels that no caster covers are left at 1 in the single float channel.
            _shadowCamera.backgroundColor = Color.white;
            _shadowCamera.SetReplacementShader(_shadowCasterShader, String.Empty);
            _shadowCamera.useOcclusionCulling = true;
            _shadowCamera.renderingPath = RenderingPath.Forward;
            IsRenderingLight = true;
            if (_shadowCubemap == null)
            {
                RecreateShadowMap();
            }
            _shadowCamera.RenderToCubemap(_shadowCubemap);
            IsRenderingLight = false;

            Shader.DisableKeyword("SHADOWS_CUBE");
        }
    }

    private void RecreateShadowMap()
    {
        DestoryShadowMap();
        // The cubemap is 256 per face, or 512 at VeryHigh shadow resolution, with a 24-bit depth
        // buffer, one float channel and no mips.
        int size = 256;
        if (QualitySettings.shadowResolution == ShadowResolution.VeryHigh)
            size = 512;
        _shadowCubemap = new RenderTexture(size, size, 24,
            RenderTextureFormat.RFloat);
        _shadowCubemap.dimension = TextureDimension.Cube;
        _shadowCubemap.useMipMap = false;

        _shadowCubemap.Create();
    }

    private void DestoryShadowMap()
    {
        if (_shadowCubemap != null)
        {
            _shadowCubemap.Release();
            if (Application.isPlaying)
                Destroy(_shadowCubemap);
            else
                DestroyImmediate(_shadowCubemap, true);
        }
        // Nulled in every case, so RecreateShadowMap and later checks see no texture.
        _shadowCubemap = null;
    }


    private bool InsideShadowmapCameraRender()
    {
        var t = Camera.current.targetTexture;
        return t != null && t.format == RenderTextureFormat.Shadowmap;
    }

    public void SetIntensity(float intensity)
    {
        Intensity = intensity;
        // At 0.01 or below the whole object is deactivated, which runs OnDisable and frees its
        // resources; a higher value reactivates it and OnEnable rebuilds.
        gameObject.SetActive(intensity> 0.01f);
    }
}
