// Stand-in for UnityEngine.GradientMode (Unity engine): how a Gradient blends between keys.
namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }
}
