// Stand-in for UnityEngine.Screen, QualitySettings and SystemInfo (Unity engine): a 1920x1080 window whose settings
// keep what is set on them.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        /// <summary>
        /// The new size takes effect at once here; Unity applies a resolution change when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public enum ShadowResolution { Low, Medium, High, VeryHigh }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
    }
}

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceName => System.Environment.MachineName;
        /// <summary>
        /// A fixed value here; Unity reports the real device.
        /// </summary>
        public static string deviceModel => "PC";
        public static int graphicsMemorySize => 4096;
    }
}
