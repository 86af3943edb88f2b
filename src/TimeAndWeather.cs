/*
 * A serializable pair of the current time of day and the current weather kind.
 */
using System;

[Serializable]
public class TimeAndWeather {
    public enum TimeOfDay {
        Afternoon, Evening, Night
    }

    public enum Weather {
        Sunny, Cloudy, LightRain, HeavyRain
    }

    public TimeOfDay CurrentTime;
    public Weather CurrentWeather;
}
