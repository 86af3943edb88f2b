using System;

namespace Assets.Scripts.Sound
{
    /// <summary>
    /// A music theme picked in the inspector; ThemeName is the Fabric event of the theme's music.
    /// </summary>
    [Serializable]
    public class MusicTheme
    {
        public string ThemeName;
    }
}
