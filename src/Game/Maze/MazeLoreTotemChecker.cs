/*
 * Hands out the notes in LoreTotems in list order, one per call, to the totems.
 */
using Director.Journal;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Maze
{
    public class MazeLoreTotemChecker : MonoBehaviour
    {
        public List<NoteData> LoreTotems;
        private int _currentTotem;

        void Start()
        {

        }

        public NoteData GetLoreTotemNote()
        {
            // Once the list is used up, each call logs a warning and returns null; the index stays
            // at Count.
            if (_currentTotem < LoreTotems.Count)
            {
                var loreTotemNote = LoreTotems[_currentTotem];
                _currentTotem++;
                return loreTotemNote;
            }
            Debug.LogWarning("No available note data for lore totem!");
            return null;
        }
    }
}
