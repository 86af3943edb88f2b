using UnityEngine;

namespace Director.Achievements
{
    /// <summary>
    /// Informations called when an achievement has been found.
    /// </summary>
    public class Achievement : ScriptableObject
    {
        /// <summary>
        /// The ID for the achievement in Steam
        /// </summary>
        public string AchievementId;
    }
}
