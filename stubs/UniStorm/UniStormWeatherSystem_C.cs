// Stand-in for UniStorm's weather system (global namespace, with this game's additions InitializeUniStorm, InstantWeather,
// ShowMoonLight and OverrideAmbientColors): keeps the time of day and the requested weather; nothing is rendered.
using UnityEngine;

public class UniStormWeatherSystem_C : MonoBehaviour
{
    public static bool ShowMoonLight = true;

    // The ambient colours last requested by OverrideAmbientColors and the time asked to blend to them.
    public static bool AmbientColorsOverridden { get; private set; }
    public static Color OverrideSkyColor { get; private set; }
    public static Color OverrideEquatorColor { get; private set; }
    public static Color OverrideGroundColor { get; private set; }
    public static float OverrideTransitionTime { get; private set; }

    public static void OverrideAmbientColors(Color sky, Color equator, Color ground, float transitionTime)
    {
        AmbientColorsOverridden = true;
        OverrideSkyColor = sky;
        OverrideEquatorColor = equator;
        OverrideGroundColor = ground;
        OverrideTransitionTime = transitionTime;
    }

    internal static void ResetOverride()
    {
        AmbientColorsOverridden = false;
        OverrideSkyColor = OverrideEquatorColor = OverrideGroundColor = default;
        OverrideTransitionTime = 0f;
    }

    // startTime: time of day as a 0..1 fraction. weatherForecaster: the requested weather. currentWeather: the weather
    // shown, which takes the requested one at once through InstantWeather, or after weatherChangeDuration seconds.
    public float startTime;
    public int weatherForecaster;
    public int currentWeather = -1;
    public float weatherChangeDuration = 10f;
    public bool initialized;
    public int instantWeatherCount;

    private int _blendingTo = -1;
    private float _blendStart;

    public void InitializeUniStorm()
    {
        initialized = true;
        currentWeather = weatherForecaster;
        _blendingTo = -1;
    }

    public void InstantWeather()
    {
        currentWeather = weatherForecaster;
        _blendingTo = -1;
        instantWeatherCount++;
    }

    private void Update()
    {
        if (!initialized || weatherForecaster == currentWeather) return;
        if (_blendingTo != weatherForecaster)
        {
            _blendingTo = weatherForecaster;
            _blendStart = Time.time;
        }
        if (Time.time - _blendStart >= weatherChangeDuration)
        {
            currentWeather = weatherForecaster;
            _blendingTo = -1;
        }
    }
}
