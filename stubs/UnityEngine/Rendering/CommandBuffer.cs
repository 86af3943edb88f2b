// Stand-in for UnityEngine.Rendering.CommandBuffer and its enums (Unity engine): each call is recorded by name with
// its arguments in `commands`, so callers and tests can see what was added; nothing is executed on a GPU.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent { BeforeDepthTexture, AfterLighting = 7 }
    public enum BuiltinRenderTextureType { PropertyName = -4, RenderTexture = -2, None = 0, CurrentActive = 1 }
    public enum ShadowSamplingMode { CompareDepths }
    public enum TextureDimension { None = 0, Tex2D = 2, Cube = 4 }
    public enum AmbientMode { Skybox = 0 }
    public enum DefaultReflectionMode { Skybox }
    public enum ReflectionProbeMode { Baked, Realtime, Custom }
    public enum ReflectionProbeClearFlags { Skybox = 1 }

    public struct RenderTargetIdentifier : IEquatable<RenderTargetIdentifier>
    {
        public readonly BuiltinRenderTextureType type;
        public readonly int nameID;
        public readonly Texture texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type) { this.type = type; nameID = -1; texture = null; }
        public RenderTargetIdentifier(Texture texture) { type = BuiltinRenderTextureType.RenderTexture; nameID = -1; this.texture = texture; }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(Texture texture) => new RenderTargetIdentifier(texture);

        public bool Equals(RenderTargetIdentifier other) => type == other.type && nameID == other.nameID && ReferenceEquals(texture, other.texture);
        public override bool Equals(object obj) => obj is RenderTargetIdentifier o && Equals(o);
        public override int GetHashCode() => HashCode.Combine(type, nameID, texture);
        public override string ToString() => texture != null ? $"Texture({texture.name})" : type == BuiltinRenderTextureType.PropertyName ? $"NameID {nameID}" : $"Type {type}";
    }

    public class CommandBuffer : IDisposable
    {
        readonly List<(string name, object[] args)> _commands = new List<(string, object[])>();

        public string name { get; set; } = "";
        public IReadOnlyList<(string name, object[] args)> commands => _commands;

        void Add(string command, params object[] args) => _commands.Add((command, args));

        public void Clear() => _commands.Clear();
        /// <summary>
        /// In Unity, Release frees the buffer. Here it only empties the recorded commands, as Clear
        /// does, so the object can still record afterwards.
        /// </summary>
        public void Release() => _commands.Clear();
        public void Dispose() => Release();

        public void SetGlobalFloat(string name, float value) => Add(nameof(SetGlobalFloat), name, value);
        /// <summary>
        /// The id overloads record a name, not the id. Shader.NameOf maps an id from 1 to the count
        /// of stored names to its name, and any other id becomes "#" followed by the number.
        /// </summary>
        public void SetGlobalFloat(int nameID, float value) => Add(nameof(SetGlobalFloat), Shader.NameOf(nameID), value);
        public void SetGlobalVector(string name, Vector4 value) => Add(nameof(SetGlobalVector), name, value);
        public void SetGlobalVector(int nameID, Vector4 value) => Add(nameof(SetGlobalVector), Shader.NameOf(nameID), value);
        public void SetGlobalMatrix(string name, Matrix4x4 value) => Add(nameof(SetGlobalMatrix), name, value);
        public void SetGlobalMatrix(int nameID, Matrix4x4 value) => Add(nameof(SetGlobalMatrix), Shader.NameOf(nameID), value);
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) => Add(nameof(SetGlobalTexture), name, value);
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) => Add(nameof(SetGlobalTexture), Shader.NameOf(nameID), value);
        public void EnableShaderKeyword(string keyword) => Add(nameof(EnableShaderKeyword), keyword);
        public void DisableShaderKeyword(string keyword) => Add(nameof(DisableShaderKeyword), keyword);
        public void SetShadowSamplingMode(RenderTargetIdentifier shadowmap, ShadowSamplingMode mode) => Add(nameof(SetShadowSamplingMode), shadowmap, mode);

        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex = 0, int shaderPass = -1, MaterialPropertyBlock properties = null) =>
            Add(nameof(DrawMesh), mesh, matrix, material, submeshIndex, shaderPass, properties);
    }
}
