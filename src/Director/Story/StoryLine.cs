/*
 * Holds a database reference and a key, and looks the text up afresh on every Text read, returning
 * an empty string when no database is set.
 */
using System;
using UnityEngine;

namespace Director.Story
{
    [Serializable]
    public class StoryLine
    {
        public StoryDatabase StoryDB;
        public string LinePath;

        public string Text
        {
            get
            {
                if (StoryDB == null)
                {
                    return String.Empty;
                }

                return StoryDB.GetLine(LinePath);
            }
        }
    }
}
