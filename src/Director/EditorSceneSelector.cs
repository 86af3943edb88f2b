namespace Director
{
    /// <summary>
    /// Helper class to avoid crash when building standalone version where UnityEditor won't exist
    /// </summary>
    internal static class EditorSceneSelector
    {
        public static void SetString(string key, string value)
        {

        }

        public static void SetBool(string key, bool value)
        {

        }

        public static string GetString(string key)
        {
            // Always empty or false, so callers get a fixed default in every build.
            return string.Empty;
        }

        public static bool GetBool(string key)
        {
            return false;
        }
    }
}
