namespace World
{
    /// <summary>
    /// Where the player must be for EnableForWeather to show its children: Indoor and Outside
    /// filter on Rendering.InsideLightZone.IsInside, Ignore always passes (the default).
    /// </summary>
    public enum InsideCheck
    {
        Ignore,
        Indoor,
        Outside
    }
}
