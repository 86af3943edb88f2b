/*
 * Journal page that shows the hints for the player's current location. EnterZone and ExitZone pick
 * the current HintData, and _currentUnlockedHint tracks how many of its hints are revealed, with
 * -1 meaning none. UpdateHints redraws the header, hint rows and reveal button from these two
 * values each time the page is enabled or a hint is unlocked. Save stores the index and the asset
 * name, and Load looks the asset up by name.
 */
using System.Collections.Generic;
using Director.Story;
using Sound;
using UnityEngine;
using UnityEngine.UI;
using SaveGame;

namespace Director.Journal
{
    /// <summary>
    /// Journal screen that shows the hints of the location the player is in.
    /// </summary>
    public class HintScreen : MonoBehaviour, ISaveble
    {
        public List<Text> HintTexts;
        public Text LocationText;
        public GameObject ReavealButton;
        public GameObject LocationBackground;

        public SoundEvent OpenSoundEvent;
        public SoundEvent UnlockSoundEvent;

        public StoryLine LocationLine;
        public StoryLine NoHintsHereLine;
        public StoryLine RevealHintLine;

        private HintData _currentHintData;
        private int _currentUnlockedHint;

        private void Awake()
        {
            // A load before the first opening may have hidden the button already.
            ReavealButton.GetComponentInChildren<Text>(true).text = RevealHintLine.Text;
        }

        void OnEnable()
        {
            AudioManager.QueueEvent(OpenSoundEvent);
            UpdateHints();
        }

        public void EnterZone(HintData hint)
        {
            if (hint != _currentHintData)
            {
                // Entering a different zone resets progress and hides every row; re-entering the
                // same zone keeps progress.
                _currentUnlockedHint = -1;
                foreach (Text hintText in HintTexts)
                {
                    hintText.transform.parent.gameObject.SetActive(false);
                }
            }
            _currentHintData = hint;
        }

        public void ExitZone(HintData hint)
        {
            // Leaving a zone other than the current one changes nothing, so exiting an old zone
            // after entering a new one keeps the new one.
            if (_currentHintData == hint)
            {
                _currentHintData = null;
            }
        }

        /// <summary>
        /// Updates the location text and shows the hints that are unlocked.
        /// </summary>
        private void UpdateHints()
        {
            if (_currentHintData != null)
            {
                // The button stays visible while hints remain hidden. With 3 hints, index 1 gives
                // 2 < 3 and shows it; index 2 hides it.
                ReavealButton.SetActive(_currentUnlockedHint + 1 < _currentHintData.Hints.Count);
                LocationText.text = LocationLine.Text + ": " + _currentHintData.LocationName.Text;
                LocationBackground.SetActive(true);

                // HintTexts needs at least as many entries as the zone has hints.
                for (int i = 0; i < _currentHintData.Hints.Count; i++)
                {
                    // Rows 0 through the unlocked index are shown and filled in; the rest are
                    // hidden.
                    bool unlock = i <= _currentUnlockedHint;
                    HintTexts[i].transform.parent.gameObject.SetActive(unlock);
                    if (unlock)
                    {
                        HintTexts[i].text = _currentHintData.Hints[i].Text;
                    }
                }
            }
            else
            {
                ReavealButton.SetActive(false);

                LocationText.text = NoHintsHereLine.Text;
                LocationBackground.SetActive(false);
                foreach (Text hintText in HintTexts)
                {
                    hintText.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Unlocks the next hint of the current location, triggered by the reveal button.
        /// </summary>
        public void UnlockHint()
        {
            // This needs a current zone, which the button's visibility provides. Starting from -1,
            // the first press reveals hint 0.
            _currentUnlockedHint =
                Mathf.Clamp(_currentUnlockedHint + 1, 0, _currentHintData.Hints.Count);
            UpdateHints();
            AudioManager.QueueEvent(UnlockSoundEvent);
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("HintScreen_CurrentUnlockedHint", _currentUnlockedHint);
            saveData.Put("HintScreen_Hint", _currentHintData ? _currentHintData.name : string.Empty);
        }

        public void Load(SaveData saveData)
        {
            // When a key is missing, the current values are kept.
            _currentUnlockedHint = saveData.GetInt("HintScreen_CurrentUnlockedHint", _currentUnlockedHint);
            string hintName = saveData.GetString("HintScreen_Hint",
                _currentHintData ? _currentHintData.name : string.Empty);


            // With no current zone, the saved name is matched against the assets under Resources
            // "Hints"; if nothing matches, no zone is set.
            if (_currentHintData == null)
            {
                if (!string.IsNullOrEmpty(hintName))
                {
                    var hintDatas = Resources.LoadAll<HintData>("Hints");
                    foreach (HintData hintData in hintDatas)
                    {
                        if (hintData.name.Equals(hintName))
                        {
                            _currentHintData = hintData;
                            break;
                        }
                    }
                }
            }
            else if (!hintName.Equals(_currentHintData.name))
            {
                // If the saved zone differs from the current one, the loaded progress would belong
                // to another zone, so it is reset.
                _currentUnlockedHint = -1;
            }

            UpdateHints();
        }
    }
}
