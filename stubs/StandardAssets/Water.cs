// Stand-in for Unity Standard Assets' water (UnityStandardAssets.Water): PlanarReflection with this game's static
// SkipRendering switch, which the soft lights read. Nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class PlanarReflection : MonoBehaviour
    {
        public static bool SkipRendering;
    }
}
