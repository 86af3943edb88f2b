/*
 * Shows the current objectives in a fixed set of text slots under a headline naming the area.
 * SetNewObjective puts new lines into the slots in a ring and marks finished ones with
 * strikethrough. Save and Load keep each slot's line path and finished state. Load creates the
 * list of lines, so it has to run before SetNewObjective uses it.
 */
using System.Collections.Generic;
using System.Text;
using Director.Story;
using Sound;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Director.Journal
{
    public class ObjectivesScreen : MonoBehaviour, SaveGame.ISaveble
    {
        public StoryDatabase                    StoryDB;
        public StoryLine                        ObjectiveLine;
        public Text                             HeadlineText;
        public List<TextMeshProUGUI>            Objectives;
        public SoundEvent                       OpenSoundEvent;

        private List<StoryLine>                 _currentLines;
        private int                             _currentIndex;

        void Start()
        {
            
        }

        /// <summary>
        /// Plays the open sound each time the page is shown.
        /// </summary>
        void OnEnable()
        {
            AudioManager.QueueEvent(OpenSoundEvent);
        }

        /// <summary>
        /// A line is added only if its line path is not shown yet and is not empty; it is then
        /// struck through when isComplete. A line already shown is not added again but can still be
        /// marked complete. With cleanPrevious all slots are emptied and filling starts over at
        /// slot 0. Example with three slots: after lines A, B and C, a new line D goes into slot 0
        /// and replaces A.
        /// </summary>
        public void SetNewObjective(StoryLine line, StoryLine area, bool isComplete, bool cleanPrevious)
        {
            if (cleanPrevious)
            {
                foreach (var o in Objectives)
                {
                    o.gameObject.SetActive(false);
                    o.text = string.Empty;
                    o.fontStyle = FontStyles.Normal;
                }
                _currentLines.Clear();
                _currentIndex = 0;   
            }
            // The area name, a space, the objective label and a colon; without an area, only the
            // label and the colon.
            HeadlineText.text = area != null ? area.Text + " " + ObjectiveLine.Text + ":" : ObjectiveLine.Text + ":";

            var found = _currentLines.FindIndex(l => l.LinePath.Equals(line.LinePath));
            if (found < 0 && !line.LinePath.Equals(string.Empty))
            {
                // Once every slot is used, the line replaces the one of the slot it takes, so a
                // line's index stays its slot.
                if (_currentLines.Count >= Objectives.Count)
                    _currentLines[_currentIndex] = line;
                else
                    _currentLines.Add(line);
                Objectives[_currentIndex].text = line.Text;
                Objectives[_currentIndex].fontStyle = FontStyles.Normal;
                Objectives[_currentIndex].gameObject.SetActive(true);
                found = _currentIndex;
                _currentIndex++;
                if (_currentIndex >= Objectives.Count)
                    _currentIndex = 0;
            }

            // found is the matching slot or the slot just filled; it stays -1 only for an empty
            // path, which is then never struck through.
            if (isComplete && found >= 0)
            {
                Objectives[found].fontStyle = FontStyles.Strikethrough;
            }
        }

        #region Save and Load

        /// <summary>
        /// Saves a count, then for each index the line path and whether that slot is struck
        /// through; SetNewObjective keeps list index and slot index the same.
        /// </summary>
        public void Save(SaveGame.SaveData saveData)
        {
            if (_currentLines != null)
            {
                int count = _currentLines.Count;
                saveData.Put("ObjectivesScreen_ObjectivesLineCount", count);
                for (var index = 0; index < count; index++)
                {
                    saveData.Put(string.Format("ObjectivesScreen_ObjectivesLine{0}LinePath", index), 
                        _currentLines[index].LinePath);
                    saveData.Put(string.Format("ObjectivesScreen_ObjectivesLine{0}Done", index), 
                        Objectives[index].fontStyle == FontStyles.Strikethrough);
                }
            }
        }

        /// <summary>
        /// Runs only while no list exists yet, so it loads once. Slots past the saved count are
        /// hidden and reset to normal style. A missing Done key falls back to the slot's current
        /// style.
        /// </summary>
        public void Load(SaveGame.SaveData saveData)
        {
            if (_currentLines == null)
            {
                _currentLines = new List<StoryLine>();
                int count = saveData.GetInt("ObjectivesScreen_ObjectivesLineCount", 0);
                for (var index = 0; index < Objectives.Count; index++)
                {
                    if (index < count)
                    {
                        string path = saveData.GetString(string.Format("ObjectivesScreen_ObjectivesLine{0}LinePath", index), string.Empty);
                        var line = StoryDB.GetLineRaw(path);
                        _currentLines.Add(line);
                        Objectives[index].text = line.Text;
                        bool done = saveData.GetBool(string.Format("ObjectivesScreen_ObjectivesLine{0}Done", index), 
                            Objectives[index].fontStyle == FontStyles.Strikethrough);
                        Objectives[index].fontStyle = done ? FontStyles.Strikethrough : FontStyles.Normal;
                        Objectives[index].gameObject.SetActive(true);
                    }
                    else
                    {
                        Objectives[index].fontStyle = FontStyles.Normal;
                        Objectives[index].gameObject.SetActive(false);
                    }
                }
                // The next objective takes the slot after the loaded ones.
                _currentIndex = Mathf.Min(count, Objectives.Count) % Objectives.Count;
            }
        }

        #endregion
    }
}
