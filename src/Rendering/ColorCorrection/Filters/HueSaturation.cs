using UnityEngine;

namespace Rendering.ColorCorrection.Filters
{
    /// <summary>
    /// Hue shifts the hue by its degrees; Saturation and Lightness scale their HSV component. 0
    /// means no change. For example, Saturation 50 gives s × 1.5, and -100 gives 0.
    /// </summary>
    public class HueSaturation : ColorFilter
    {
        [Range(-180f, 180f)]
        public float Hue = 0f;
        [Range(-100f, 100f)]
        public float Saturation = 0f;
        [Range(-100f, 100f)]
        public float Lightness = 0f;

        public override void Process(ref Color color)
        {
            float h;
            float s;
            float v;

            Color.RGBToHSV(color, out h, out s, out v);
            // The hue is shifted by Hue degrees. For example, Hue 90 with h 0.8 gives 1.05,
            // which HueNormalize wraps to 0.05.
            h = HueNormalize(h + Hue / 360f);
            s = Mathf.Clamp01(s * (Saturation + 100f) / 100f);
            v = Mathf.Clamp01(v * (Lightness + 100f) / 100f);
            color = Color.HSVToRGB(h, s, v);
        }

        /// <summary>
        /// This wraps a value just above 1 back by one, and a value below zero forward by one.
        /// </summary>
        float HueNormalize(float f)
        {
            if (f < 0) { return f + 1f; }
            return f > 1 ? f - 1 : f;
        }
    }
}
