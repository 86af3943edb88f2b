using System.Collections.Generic;
using Director.Story;
using UnityEngine;

namespace Director.Journal
{
    /// <summary>
    /// Scroptable object that holds informations for a hint in one location.
    /// </summary>
    public class HintData : ScriptableObject
    {
        /// <summary>
        /// Title of the hint.
        /// </summary>
        public StoryLine LocationName;

        /// <summary>
        /// List of all the hints.
        /// </summary>
        public List<StoryLine> Hints;
    }
}
