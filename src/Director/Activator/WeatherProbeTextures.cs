using System;
using UnityEngine;
using World;

namespace Director.Activator
{
    /// <summary>
    /// The baked reflection probe texture to use under one weather; ReflectionProbeMapper picks the
    /// entry whose Weather matches.
    /// </summary>
    [Serializable]
    public struct WeatherProbeTextures
    {
        public WeatherTime Weather;
        public Texture Texture;
    }
}
