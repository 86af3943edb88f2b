/*
 * Stores a render-inside-ambient flag and a list of weather times.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using Util;

namespace Rendering
{
    public class ReflectionProbeGroup : MonoBehaviour
    {
        public bool RenderInsideAmbient;
        public World.WeatherTime[] EnableForWeathers;
    }
}
