/*
 * Asset for one weather and time-of-day preset. It holds the hour, ambient colours for outdoors
 * and indoors, fog and post-processing profiles, fog distances, reflection probe intensity and a
 * weather kind. The getters choose the indoor or outdoor variant from
 * Rendering.InsideLightZone.IsInside at the moment they are called. Inspector edits reach
 * Manuscriptor.OnWeatherUpdate through OnValidate, together with TransitionTime.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Director;
using System;

namespace World
{
    public class WeatherTime : ScriptableObject
    {
        /// <summary>
        /// Unity stores enum fields by their integer value, so changing one of these numbers
        /// changes what existing assets hold.
        /// </summary>
        public enum UnistormWeather
        {
            Foggy = 1,
            LightRainOrLightSnowWinterOnly = 2,
            ThunderStormOrSnowStormWinterOnly = 3,
            PartlyCloudy = 4,
            MostlyClear = 7,
            Sunny = 8,
            LightningBugsSummerOnly = 10,
            MostlyCloudy = 11,
            HeavyRainNoThunder = 12,
            FallingLeavesFallOnly = 13
        }

        /// <summary>
        /// The hour of day, from 0 to 24, shown in the inspector as a clock label by
        /// MyInspectorGUI.
        /// </summary>
        [Range(0, 24)]
        [OnInspectorGUI("MyInspectorGUI")]
        public int Time = 0;
        public Color AmbientSkyColor;
        public Color AmbientEquatorColor;
        public Color AmbientGroundColor;
        [Range(0, 24)]
        public float TransitionTime = 5;
        public float ReflectionProbeIntensity = 2f;

        public Color IndoorAmbientSkyColor;
        public Color IndoorAmbientEquatorColor;
        public Color IndoorAmbientGroundColor;

        [TabGroup("Fog")]
        [InlineEditor(InlineEditorModes.GUIOnly, Expanded = true)]
        public VolumetricFogAndMist.VolumetricFogProfile FogProfile;

        /// <summary>
        /// GetFogDistance picks this value while inside a light zone and OutsideFogDistance
        /// otherwise.
        /// </summary>
        [Range(0f, 35f)]
        public float InsideFogDistance = 27f;
        [Range(0f, 35f)]
        public float OutsideFogDistance = 8f;

        [TabGroup("Post-processing")]
        [InlineEditor(InlineEditorModes.GUIOnly, Expanded = true)]
        public UnityEngine.PostProcessing.PostProcessingProfile PostProcessingProfile;

        public UnistormWeather Weather = UnistormWeather.Sunny;

        private void MyInspectorGUI()
        {
            // Example: Time 7 is shown as "Time: 07:00".
            GUILayout.Label(String.Format("Time: {0:00}:00", Time));
        }

        [Button("Set current ambient light colors on weather!")]
        private void SetCurrentAmbientColors()
        {

        }

        public void OnValidate()
        {
            // Unity calls OnValidate in the editor when values change, so edits are handed to
            // Manuscriptor right away.
            Manuscriptor.OnWeatherUpdate(this, TransitionTime);
        }

        public float GetFogDistance()
        {
            // Each getter re-reads IsInside, so the result can change between calls as the player
            // crosses a light zone.
            return Rendering.InsideLightZone.IsInside ? InsideFogDistance : OutsideFogDistance;
        }

        public Color GetAmbientSkyColor()
        {
            return Rendering.InsideLightZone.IsInside ? IndoorAmbientSkyColor : AmbientSkyColor;
        }

        public Color GetAmbientEquatorColor()
        {
            return Rendering.InsideLightZone.IsInside ? IndoorAmbientEquatorColor : AmbientEquatorColor;
        }

        public Color GetAmbientGroundColor()
        {
            return Rendering.InsideLightZone.IsInside ? IndoorAmbientGroundColor : AmbientGroundColor;
        }
    }
}
