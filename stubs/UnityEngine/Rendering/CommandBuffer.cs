// Stand-in for UnityEngine.Rendering.CommandBuffer and its enums (Unity engine): each call is recorded by name with
// its arguments in `commands`, so callers and tests can see what was added; nothing is executed on a GPU.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        BeforeDepthTexture, AfterDepthTexture, BeforeDepthNormalsTexture, AfterDepthNormalsTexture, BeforeGBuffer, AfterGBuffer,
        BeforeLighting, AfterLighting, BeforeFinalPass, AfterFinalPass, BeforeForwardOpaque, AfterForwardOpaque,
        BeforeImageEffectsOpaque, AfterImageEffectsOpaque, BeforeSkybox, AfterSkybox, BeforeForwardAlpha, AfterForwardAlpha,
        BeforeImageEffects, AfterImageEffects, AfterEverything, BeforeReflections, AfterReflections, BeforeHaloAndLensFlares,
        AfterHaloAndLensFlares
    }
    public enum LightEvent
    {
        BeforeShadowMap, AfterShadowMap, BeforeScreenspaceMask, AfterScreenspaceMask, BeforeShadowMapPass, AfterShadowMapPass
    }
    public enum BuiltinRenderTextureType
    {
        PropertyName = -4, BufferPtr = -3, RenderTexture = -2, BindableTexture = -1, None = 0, CurrentActive = 1,
        CameraTarget = 2, Depth = 3, DepthNormals = 4, ResolvedDepth = 5, PrepassNormalsSpec = 7, PrepassLight = 8,
        PrepassLightSpec = 9, GBuffer0 = 10, GBuffer1 = 11, GBuffer2 = 12, GBuffer3 = 13, Reflections = 14, MotionVectors = 15
    }
    public enum ShadowSamplingMode { CompareDepths, RawDepth, None }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
    public enum OpaqueSortMode { Default, FrontToBack, NoDistanceSort }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum LightShadowResolution { FromQualitySettings = -1, Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
    public enum ReflectionProbeMode { Baked, Realtime, Custom }
    public enum ReflectionProbeRefreshMode { OnAwake, EveryFrame, ViaScripting }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce, IndividualFaces, NoTimeSlicing }
    public enum ReflectionProbeClearFlags { Skybox = 1, SolidColor = 2 }

    public struct RenderTargetIdentifier : IEquatable<RenderTargetIdentifier>
    {
        public readonly BuiltinRenderTextureType type;
        public readonly int nameID;
        public readonly Texture texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type) { this.type = type; nameID = -1; texture = null; }
        public RenderTargetIdentifier(int nameID) { type = BuiltinRenderTextureType.PropertyName; this.nameID = nameID; texture = null; }
        public RenderTargetIdentifier(string name) : this(Shader.PropertyToID(name)) { }
        public RenderTargetIdentifier(Texture texture) { type = BuiltinRenderTextureType.RenderTexture; nameID = -1; this.texture = texture; }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
        public static implicit operator RenderTargetIdentifier(string name) => new RenderTargetIdentifier(name);
        public static implicit operator RenderTargetIdentifier(Texture texture) => new RenderTargetIdentifier(texture);

        public bool Equals(RenderTargetIdentifier other) => type == other.type && nameID == other.nameID && ReferenceEquals(texture, other.texture);
        public override bool Equals(object obj) => obj is RenderTargetIdentifier o && Equals(o);
        public override int GetHashCode() => HashCode.Combine(type, nameID, texture);
        public static bool operator ==(RenderTargetIdentifier a, RenderTargetIdentifier b) => a.Equals(b);
        public static bool operator !=(RenderTargetIdentifier a, RenderTargetIdentifier b) => !a.Equals(b);
        public override string ToString() => texture != null ? $"Texture({texture.name})" : type == BuiltinRenderTextureType.PropertyName ? $"NameID {nameID}" : $"Type {type}";
    }

    public class CommandBuffer : IDisposable
    {
        readonly List<(string name, object[] args)> _commands = new List<(string, object[])>();

        public string name { get; set; } = "";
        public IReadOnlyList<(string name, object[] args)> commands => _commands;
        public int sizeInBytes => _commands.Count;

        void Add(string command, params object[] args) => _commands.Add((command, args));

        public void Clear() => _commands.Clear();
        public void Release() => _commands.Clear();
        public void Dispose() => Release();

        public void SetGlobalFloat(string name, float value) => Add(nameof(SetGlobalFloat), name, value);
        public void SetGlobalFloat(int nameID, float value) => Add(nameof(SetGlobalFloat), Shader.NameOf(nameID), value);
        public void SetGlobalInt(string name, int value) => Add(nameof(SetGlobalInt), name, value);
        public void SetGlobalVector(string name, Vector4 value) => Add(nameof(SetGlobalVector), name, value);
        public void SetGlobalVector(int nameID, Vector4 value) => Add(nameof(SetGlobalVector), Shader.NameOf(nameID), value);
        public void SetGlobalColor(string name, Color value) => Add(nameof(SetGlobalColor), name, value);
        public void SetGlobalMatrix(string name, Matrix4x4 value) => Add(nameof(SetGlobalMatrix), name, value);
        public void SetGlobalMatrix(int nameID, Matrix4x4 value) => Add(nameof(SetGlobalMatrix), Shader.NameOf(nameID), value);
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) => Add(nameof(SetGlobalTexture), name, value);
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) => Add(nameof(SetGlobalTexture), Shader.NameOf(nameID), value);
        public void EnableShaderKeyword(string keyword) => Add(nameof(EnableShaderKeyword), keyword);
        public void DisableShaderKeyword(string keyword) => Add(nameof(DisableShaderKeyword), keyword);
        public void SetShadowSamplingMode(RenderTargetIdentifier shadowmap, ShadowSamplingMode mode) => Add(nameof(SetShadowSamplingMode), shadowmap, mode);

        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null) =>
            Add(nameof(DrawMesh), mesh, matrix, material, submeshIndex, shaderPass, properties);
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1) =>
            Add(nameof(DrawRenderer), renderer, material, submeshIndex, shaderPass);

        public void Blit(Texture source, RenderTargetIdentifier dest) => Add(nameof(Blit), new RenderTargetIdentifier(source), dest, null, -1);
        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat, int pass = -1) => Add(nameof(Blit), new RenderTargetIdentifier(source), dest, mat, pass);
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => Add(nameof(Blit), source, dest, null, -1);
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass = -1) => Add(nameof(Blit), source, dest, mat, pass);

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point,
            RenderTextureFormat format = RenderTextureFormat.Default) => Add(nameof(GetTemporaryRT), nameID, width, height, depthBuffer, filter, format);
        public void ReleaseTemporaryRT(int nameID) => Add(nameof(ReleaseTemporaryRT), nameID);
        public void SetRenderTarget(RenderTargetIdentifier rt) => Add(nameof(SetRenderTarget), rt);
        public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth) => Add(nameof(SetRenderTarget), color, depth);
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) =>
            Add(nameof(ClearRenderTarget), clearDepth, clearColor, backgroundColor, depth);
        public void SetViewProjectionMatrices(Matrix4x4 view, Matrix4x4 proj) => Add(nameof(SetViewProjectionMatrices), view, proj);
    }
}
