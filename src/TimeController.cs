/*
 * Drives a UniStorm weather system on the same object from the story's current weather, both in
 * the editor and in play. The first Update or UpdateWeather after enabling sets UniStorm up once,
 * and that setup needs a current weather to copy its time and refresh the reflection probes. After
 * that, each frame pushes a new weather kind only when its number differs from UniStorm's
 * forecaster, and then copies the 0–1 time field into UniStorm's start time. Hours are mapped to
 * 0–1 by dividing by 24.
 */
using Director;
using Rendering;
using Sirenix.Utilities;
using UnityEngine;

[ExecuteInEditMode]
public class TimeController : MonoBehaviour
{

    [Range(0.0f, 1.0f)]
    public float time;
    private World.WeatherTime lastWeather;


    bool _activated = false;
    Gradient _lastGradient;
    private bool _firstFrame = false;
    private UniStormWeatherSystem_C _uniStorm;

    void OnEnable() {
        _activated = false;
        _firstFrame = true;
    }

    void SetupUniStorm() {
        _activated = true;
        _uniStorm = GetComponent<UniStormWeatherSystem_C>();
        _uniStorm.InitializeUniStorm();
        if (Manuscriptor.GetCurrentWeather() != null) {
            _uniStorm.startTime = Manuscriptor.GetCurrentWeather().Time / 24.0f;
            RefreshLightProbes(Manuscriptor.GetCurrentWeather());
        }
    }

    private static void RefreshLightProbes(World.WeatherTime newWeather) {
        var mappers = FindObjectsOfType<ReflectionProbeMapper>();
        mappers.ForEach((p) => p.SwitchWeather(newWeather));
    }

    private void OnDisable() {
        if (Application.isPlaying) {
            var sources = GetComponents<AudioSource>();
            if (sources.Length > 1) {
                // In play mode, every AudioSource on this object except the last one is destroyed;
                // with one or none, nothing is removed.
                for (var i = 0; i < sources.Length - 1; i++) {
                    Destroy(sources[i]);
                }
            }
        }
    }

    public void UpdateWeather(World.WeatherTime newWeather, bool isGenerating = false) {
        CheckActivated();
        if (!isGenerating) {
            RefreshLightProbes(newWeather);
        }
        _uniStorm.weatherForecaster = ((int)newWeather.Weather);
        _uniStorm.startTime = newWeather.Time / 24.0f;
        // InstantWeather runs only outside play mode or on the first frame after enabling;
        // otherwise only the forecaster and start time are set here.
        if (!Application.isPlaying || _firstFrame) {
            _uniStorm.InstantWeather();
        }
        EditorUpdateUniStorm();
    }

    private void Update() {
        if (Manuscriptor.GetCurrentWeather() == null) {
            return;
        }

        CheckActivated();
        // A weather change is pushed only when the weather kind differs. The time of day is the
        // weather's hour from each change of weather on, or what a Set Time node gave it since.
        if (_firstFrame || (int) Manuscriptor.GetCurrentWeather().Weather != _uniStorm.weatherForecaster) {
            UpdateWeather(Manuscriptor.GetCurrentWeather(), false);
        }
        if (lastWeather != Manuscriptor.GetCurrentWeather()) {
            lastWeather = Manuscriptor.GetCurrentWeather();
            // For example, a Time of 18 gives 18 / 24 = 0.75.
            time = lastWeather.Time / 24.0f;
        }
        // This overwrites the start time set in UpdateWeather every frame, so the time field is
        // what actually holds.
        _uniStorm.startTime = time;
        EditorUpdateUniStorm();

        _firstFrame = false;
    }

    private void CheckActivated() {
        if (!_activated) {
            SetupUniStorm();
        }
    }

    void EditorUpdateUniStorm() {
    }
}
