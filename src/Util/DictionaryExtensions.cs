/*
 * Dictionary copy helpers: ShallowCopy builds a new Dictionary that holds the same values, and
 * SaveDataClone builds a SortedDictionary in which each SaveData value is cloned.
 */
using System.Collections.Generic;
using SaveGame;

namespace Util
{
    public static class DictionaryExtensions
    {
        public static Dictionary<TKey, TValue> ShallowCopy<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
        {
            // A null source gives null rather than an empty copy.
            if (dictionary == null)
                return null;

            var copy = new Dictionary<TKey, TValue>();
            foreach (var kvp in dictionary)
            {
                copy[kvp.Key] = kvp.Value;
            }
            return copy;
        }

        /**
         * Only works if type of dictionary value is SaveData due to clone.
         */
        public static SortedDictionary<TKey, SaveData> SaveDataClone<TKey>(this SortedDictionary<TKey, SaveData> dictionary)
        {
            var copy = new SortedDictionary<TKey, SaveData>();
            foreach (var kvp in dictionary)
            {
                copy[kvp.Key] = kvp.Value.Clone();
            }
            return copy;
        }
    }
}
