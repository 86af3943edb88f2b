// Stand-in for UnityEngine.Light and its enums (Unity engine): a plain component that keeps the values set on it
// and the command buffers added to it; nothing is lit.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None, Hard, Soft }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
    public enum LightmapBakeType { Realtime = 4, Baked = 2, Mixed = 1 }

    public class Light : Behaviour
    {
        List<(LightEvent evt, CommandBuffer buffer)> _list;
        int _listOwner;
        List<(LightEvent evt, CommandBuffer buffer)> _buffers
        {
            get
            {
                if (_listOwner != GetInstanceID()) { _list = new List<(LightEvent, CommandBuffer)>(); _listOwner = GetInstanceID(); }
                return _list;
            }
        }

        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public Color color { get; set; } = Color.white;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; } = 21.8f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowNormalBias { get; set; } = 0.4f;
        public float shadowNearPlane { get; set; } = 0.2f;
        public LightShadowResolution shadowResolution { get; set; } = LightShadowResolution.FromQualitySettings;
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
        public float bounceIntensity { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; }
        public LightmapBakeType lightmapBakeType { get; set; } = LightmapBakeType.Realtime;

        public void AddCommandBuffer(LightEvent evt, CommandBuffer buffer) => _buffers.Add((evt, buffer));
        public void RemoveCommandBuffer(LightEvent evt, CommandBuffer buffer) => _buffers.RemoveAll(b => b.evt == evt && b.buffer == buffer);
        public void RemoveCommandBuffers(LightEvent evt) => _buffers.RemoveAll(b => b.evt == evt);
        public void RemoveAllCommandBuffers() => _buffers.Clear();
        public CommandBuffer[] GetCommandBuffers(LightEvent evt) => _buffers.Where(b => b.evt == evt).Select(b => b.buffer).ToArray();
        public int commandBufferCount => _buffers.Count;

        public static Light[] GetLights(LightType type, int layer) =>
            FindObjectsOfType<Light>().Where(l => l.type == type && (l.cullingMask & (1 << layer)) != 0).ToArray();
    }
}
