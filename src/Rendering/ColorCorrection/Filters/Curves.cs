/*
 * Remaps a color's HSV value through AnimationCurve, clamped to 0–1, keeping hue and saturation;
 * the default identity curve changes nothing.
 */
using UnityEngine;

namespace Rendering.ColorCorrection.Filters
{
    public class Curves : ColorFilter
    {
        public AnimationCurve AnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        public override void Process(ref Color color)
        {
            var h = 0f;
            var s = 0f;
            float v;

            Color.RGBToHSV(color, out h, out s, out v);
            v = Mathf.Clamp01(AnimationCurve.Evaluate(v));
            color = Color.HSVToRGB(h, s, v);
        }
    }
}
