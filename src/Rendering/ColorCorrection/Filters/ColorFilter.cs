/*
 * Base for color filters, each changing one color in place through Process.
 */
using System;
using UnityEngine;

namespace Rendering.ColorCorrection.Filters
{
    [Serializable]
    public abstract class ColorFilter : ScriptableObject
    {
        public bool Visible = true;
        public abstract void Process(ref Color color);
    }
}
