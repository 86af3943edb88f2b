// Stand-in for UnityEngine.Light and its enums (Unity engine): a plain component that keeps the values set on it;
// nothing is lit.

namespace UnityEngine
{
    public enum LightType { Spot = 0, Point = 2 }
    public enum LightShadows { None, Soft = 2 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; } = LightShadows.None;
    }
}
