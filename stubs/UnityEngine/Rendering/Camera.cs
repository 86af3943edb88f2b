// Stand-in for UnityEngine.Camera, its enums and GeometryUtility (Unity engine): a plain component that keeps its
// settings and command buffers and does the real projection math (rays, world/screen/viewport points, frustum
// planes). Render only runs the render callbacks (OnPreCull, OnPreRender, OnWillRenderObject, OnPostRender,
// OnRenderImage); the frame loop renders every enabled camera after LateUpdate. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3 }
    [System.Flags]
    public enum DepthTextureMode { None = 0, Depth = 1 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1 }

    public class Camera : Behaviour
    {
        List<(CameraEvent evt, CommandBuffer buffer)> _list;
        int _listOwner;
        float? _aspect;
        Matrix4x4? _projection, _worldToCamera;

        List<(CameraEvent evt, CommandBuffer buffer)> Buffers
        {
            get
            {
                if (_listOwner != GetInstanceID()) { _list = new List<(CameraEvent, CommandBuffer)>(); _listOwner = GetInstanceID(); }
                return _list;
            }
        }

        public static Camera current { get; private set; }
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public DepthTextureMode depthTextureMode { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; } = true;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public Shader replacementShader { get; private set; }
        public string replacementTag { get; private set; }
        /// <summary>
        /// Unity's Camera has no such property. It counts Render calls, including those made by
        /// RenderAll and RenderToCubemap, so callers can check that a camera rendered.
        /// </summary>
        public int renderCount { get; private set; }

        public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; this.replacementTag = replacementTag; }

        Vector2 TargetSize => targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height);
        public Rect pixelRect
        {
            get { var s = TargetSize; return new Rect(rect.x * s.x, rect.y * s.y, rect.width * s.x, rect.height * s.y); }
            set { var s = TargetSize; rect = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y); }
        }
        public int pixelWidth => Mathf.RoundToInt(pixelRect.width);
        public int pixelHeight => Mathf.RoundToInt(pixelRect.height);

        public float aspect { get => _aspect ?? (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight); set => _aspect = value; }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue) return _projection.Value;
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float h = orthographicSize, w = h * aspect;
                return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
            }
            set => _projection = value;
        }
        public Matrix4x4 worldToCameraMatrix
        {
            get => _worldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            set => _worldToCamera = value;
        }
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = worldToCameraMatrix.MultiplyPoint3x4(position);
            var clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
            float w = clip.w == 0f ? 1e-7f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var inv = projectionMatrix.inverse;
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
            var near = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
            var far = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
            float dz = far.z - near.z;
            float t = dz == 0f ? 0f : (-position.z - near.z) / dz;
            return cameraToWorldMatrix.MultiplyPoint3x4(near + (far - near) * t);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.width == 0 ? 0 : (position.x - r.x) / r.width, r.height == 0 ? 0 : (position.y - r.y) / r.height, position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                var start = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(start, ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f)) - start);
            }
            var origin = transform.position;
            return new Ray(origin, ViewportToWorldPoint(new Vector3(position.x, position.y, 1f)) - origin);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer) => Buffers.Add((evt, buffer));
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) => Buffers.RemoveAll(b => b.evt == evt && b.buffer == buffer);
        public CommandBuffer[] GetCommandBuffers(CameraEvent evt) => Buffers.Where(b => b.evt == evt).Select(b => b.buffer).ToArray();
        public int commandBufferCount => Buffers.Count;

        public void Render()
        {
            var previous = current;
            current = this;
            renderCount++;
            try
            {
                Engine.Message(gameObject, "OnPreCull", null);
                Engine.Message(gameObject, "OnPreRender", null);
                foreach (var r in FindObjectsOfType<Renderer>())
                    if (r.enabled && (cullingMask & (1 << r.gameObject.layer)) != 0) Engine.Message(r.gameObject, "OnWillRenderObject", null);
                Engine.Message(gameObject, "OnPostRender", null);
                RenderImageEffects();
            }
            finally { current = previous; }
        }

        // The image effects on the camera's object (OnRenderImage), in component order: each one's destination is the
        // next one's source, and the last one writes to the camera's target (null: the screen).
        void RenderImageEffects()
        {
            var effects = GetComponents<MonoBehaviour>().Select(b => (b, m: ImageEffect(b.GetType()))).Where(e => e.b.enabled && e.m != null).ToArray();
            // In Unity the first effect's source holds the camera's rendered image. Here it is a
            // fresh temporary texture with nothing rendered into it.
            var source = RenderTexture.GetTemporary(pixelWidth, pixelHeight, 24);
            for (int i = 0; i < effects.Length; i++)
            {
                var dest = i == effects.Length - 1 ? targetTexture : RenderTexture.GetTemporary(pixelWidth, pixelHeight, 24);
                try { effects[i].m.Invoke(effects[i].b, new object[] { source, dest }); }
                catch (System.Reflection.TargetInvocationException e) { Engine.Report(e.InnerException); }
                RenderTexture.ReleaseTemporary(source);
                source = dest;
            }
            if (effects.Length == 0) RenderTexture.ReleaseTemporary(source);
        }

        static System.Reflection.MethodInfo ImageEffect(System.Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var m = t.GetMethod("OnRenderImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly,
                    null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                if (m != null) return m;
            }
            return null;
        }

        // The frame's rendering (after LateUpdate): every enabled camera on an active object, by depth.
        internal static void RenderAll()
        {
            foreach (var c in allCameras) if (c && c.enabled) c.Render();
        }

        /// <summary>
        /// Unity renders each face picked by faceMask into the cubemap and can return false. Here
        /// faceMask is ignored, Render runs once with the cubemap as target, the old target is
        /// restored, and the result is always true.
        /// </summary>
        public bool RenderToCubemap(RenderTexture cubemap, int faceMask = 63)
        {
            var target = targetTexture;
            targetTexture = cubemap;
            try { Render(); }
            finally { targetTexture = target; }
            return true;
        }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            var m = worldToProjectionMatrix;
            var r0 = m.GetRow(0); var r1 = m.GetRow(1); var r2 = m.GetRow(2); var r3 = m.GetRow(3);
            return new[] { Make(r3 + r0), Make(r3 - r0), Make(r3 + r1), Make(r3 - r1), Make(r3 + r2), Make(r3 - r2) };
        }
        static Plane Make(Vector4 p)
        {
            var n = new Vector3(p.x, p.y, p.z);
            float len = n.magnitude;
            return len == 0f ? new Plane(Vector3.up, 0f) : new Plane(n / len, p.w / len);
        }
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                var n = p.normal;
                var positive = new Vector3(n.x >= 0 ? bounds.max.x : bounds.min.x, n.y >= 0 ? bounds.max.y : bounds.min.y, n.z >= 0 ? bounds.max.z : bounds.min.z);
                if (p.GetDistanceToPoint(positive) < 0f) return false;
            }
            return true;
        }
    }
}
