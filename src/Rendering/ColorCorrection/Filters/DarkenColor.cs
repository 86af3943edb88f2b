/*
 * Scales red, green and blue by Darken, leaving alpha; Darken 0.5 halves each channel, and 1
 * changes nothing.
 */
using System;
using UnityEngine;

namespace Rendering.ColorCorrection.Filters
{
    [Serializable]
    public class DarkenColor : ColorFilter
    {
        [Range(0f, 1f)]
        public float Darken = 1f;
        public override void Process(ref Color color)
        {
            color.r *= Darken;
            color.g *= Darken;
            color.b *= Darken;
        }
    }
}
