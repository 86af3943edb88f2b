/*
 * Stores story text as keys, each mapped to a list with one slot per locale; a slot's position is
 * that locale's index in Locales. AddLocale fills slots, GetLine reads the first slot, and
 * GetLineRaw hands out a StoryLine that reads through this database later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Director.Story
{
    public class StoryDatabase : ScriptableObject
    {
        public static List<string> Locales = new List<string> { "en-us", "sound" };

        [Serializable]
        public class TextValue
        {
            public string Key;
            public List<string> Value;

            public bool Syncing;
        }

        public List<TextValue> Lines;

        public void Clear()
        {
            Lines.Clear();
        }

        public void AddLocale(string locale, string key, string value)
        {
            // Empty keys, empty values and locales not listed in Locales are dropped without any
            // message.
            if (key == String.Empty ||
                value == String.Empty ||
                !Locales.Exists(p => p.Equals(locale)))
            {
                return;
            }

            var localeIndex = Locales.IndexOf(locale);
            var keyExists = Lines.Exists(p => p.Key.Equals(key));

            List<string> keyValue;

            if (keyExists)
            {
                keyValue = Lines.Find(p => p.Key.Equals(key)).Value;
                // The list is padded with empty strings up to the locale's index so that slot can
                // be assigned. For example, adding a "sound" value (index 1) for a new key gives
                // ["", value].
                while (keyValue.Count < localeIndex + 1)
                {
                    keyValue.Add(String.Empty);
                }
            }
            else
            {
                keyValue = new List<string>();
                for (int i = 0; i < localeIndex + 1; i++)
                {
                    keyValue.Add(String.Empty);
                }
            }

            // Right single quotation marks are stored as plain apostrophes.
            keyValue[localeIndex] =
                value.Replace('\u2019', '\'');

            if (!keyExists)
            {
                Lines.Add(new TextValue { Key = key, Value = keyValue });
            }
        }

        public string GetLine(string linePath)
        {
            TextValue texts = Lines.Find(p => p.Key.Equals(linePath));
            // This is always index 0, the first locale; an unknown key gives an empty string.
            int localeIndex = 0;

            return texts != null ? texts.Value[localeIndex] : String.Empty;
        }

        public StoryLine GetLineRaw(string linePath)
        {
            return new StoryLine
            {
                LinePath = linePath,
                StoryDB = this
            };
        }
    }
}
