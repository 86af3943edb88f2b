// Stand-in for UnityEngine.Graphics, GL, Gizmos, Display and UnityEngine.Profiling.Profiler (Unity
// engine): draw calls draw nothing; state that callers read back (render target, matrices, colours, displays)
// is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null, -1);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            // Nothing is copied here, while Unity draws source into dest. Only the material's
            // _MainTex and pass are set, and a pass of -1 becomes 0 where Unity would draw every
            // pass. Then dest is made active.
            if (mat != null) { mat.SetTexture("_MainTex", source); mat.SetPass(Math.Max(pass, 0)); }
            RenderTexture.active = dest;
        }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
    }

    public static class GL
    {
        public const int QUADS = 7;
        static readonly Stack<(Matrix4x4 model, Matrix4x4 proj)> _stack = new Stack<(Matrix4x4, Matrix4x4)>();

        public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;
        public static Matrix4x4 projection { get; private set; } = Matrix4x4.identity;
        public static int vertexCount { get; private set; }
        public static bool inBegin { get; private set; }

        public static void PushMatrix() => _stack.Push((modelview, projection));
        public static void PopMatrix() { if (_stack.Count > 0) (modelview, projection) = _stack.Pop(); }
        public static void LoadOrtho() { modelview = Matrix4x4.identity; projection = Matrix4x4.Ortho(0, 1, 0, 1, -1, 100); }
        public static void Begin(int mode) { inBegin = true; vertexCount = 0; }
        public static void End() => inBegin = false;
        public static void Vertex3(float x, float y, float z) => vertexCount++;
        public static void MultiTexCoord2(int unit, float x, float y) { }
        /// <summary>
        /// Unity adjusts the matrix for the graphics API, for example its depth range. This stub
        /// returns it unchanged.
        /// </summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = UnityEngine.Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
        public static void DrawMesh(Mesh mesh, Vector3 position = default, Quaternion rotation = default, Vector3 scale = default) { }
    }

    public class Display
    {
        int? _renderingWidth, _renderingHeight;

        public Display(int systemWidth, int systemHeight) { this.systemWidth = systemWidth; this.systemHeight = systemHeight; }

        public static Display[] displays = { new Display(1920, 1080) { active = true } };
        public static Display main => displays.Length > 0 ? displays[0] : null;

        public int systemWidth { get; }
        public int systemHeight { get; }
        public int renderingWidth => _renderingWidth ?? (this == main ? Screen.width : systemWidth);
        public int renderingHeight => _renderingHeight ?? (this == main ? Screen.height : systemHeight);
        public bool active { get; private set; }
    }
}

namespace UnityEngine.Profiling
{
    // No member: src only names this namespace in a using directive.
    public static class Profiler { }
}
