/*
 * Adds a per-channel offset from -1 to 1 and clamps each channel to 0–1; for example red 0.8 with
 * Red 0.5 becomes 1.
 */
using UnityEngine;

namespace Rendering.ColorCorrection.Filters
{
    public class ColorDodge : ColorFilter
    {
        [Range(-1f, 1f)]
        public float Red;
        [Range(-1f, 1f)]
        public float Green;
        [Range(-1f, 1f)]
        public float Blue;

        public override void Process(ref Color color)
        {
            color.r = Mathf.Clamp01(color.r + Red);
            color.g = Mathf.Clamp01(color.g + Green);
            color.b = Mathf.Clamp01(color.b + Blue);
        }
    }
}
