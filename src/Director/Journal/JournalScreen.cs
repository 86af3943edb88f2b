/*
 * Shows the journal as a two-page spread of story entries, either as handwritten images or as
 * plain text. Entries are added while the journal is closed. The next time it opens, it jumps to
 * the spread holding the newest entry and plays that entry's dialogue. Paging, the handwriting
 * toggle and the listen/stop buttons all call RefreshJournal or UpdateDialogueButtons to redraw.
 * While dialogue plays, a coroutine polls DialogManager to find out when it ends.
 */
namespace Director.Journal
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using Game;
    using Sound;
    using Story;

    public class JournalScreen : MonoBehaviour
    {
        #region Inspector
        public GameObject PageOneImage;
        public GameObject PageTwoImage;
        public StoryLine TextOnNewEntry;
        public Vector2 TextOnNewEntryOffset;
        public Button NotesButton;
        public Button JournalButton;
        public bool ShowTextOnOpen = true;
        public Button NextPageButton;
        public Button PreviousPageButton;
        public Button ListenAgainPageOneButton;
        public Button ListenAgainPageTwoButton;
        public Button StopDialogueOneButton;
        public Button StopDialogueTwoButton;
        public Toggle HandWrittenToggle;
        public Toggle ClearWrittenToggle;

        public TextMeshProUGUI PageNumberOne;
        public TextMeshProUGUI PageNumberTwo;

        public TextMeshProUGUI TextEntryOne;
        public TextMeshProUGUI TextEntryTwo;
        public TextMeshProUGUI ShowText; 

        public float TextOnNewEntryTime = 5.0f;

        public SoundEvent OpenSoundEvent;
        public SoundEvent NextPageSoundEvent;
        public SoundEvent PreviousPageSoundEvent;
        public SoundEvent NewEntrySoundEvent;

        public StoryLine ClearTextLine;
        public StoryLine HandwritingLine;
        public StoryLine NextPageLine;
        public StoryLine PreviousPageLine;
        public StoryLine ShowLine;
        #endregion

        /// <summary>
        /// Entries in the order they were added; an entry's LinePath is both its dialogue line and
        /// its image path under Images/.
        /// </summary>
        private List<StoryLine> _entries = new List<StoryLine>();
        /// <summary>
        /// Becomes false when an entry is added; set back to true once OnEnable has played the
        /// newest entry.
        /// </summary>
        private bool _hasPlayedLatestEntry = true;
        /// <summary>
        /// Index into _entries of the dialogue started from the journal, or -1 when none;
        /// IsPlayingEntry relies on -1 to skip the lookup.
        /// </summary>
        private int _entryIndexPlayingNow = -1;
        private bool _isPlayingEntry = false;
        /// <summary>
        /// Index of the left page's entry. It starts at 0 and moves in steps of 2, so it stays
        /// even.
        /// </summary>
        private int _currentFirstPageIndex = 0;

        private const string _imageFolderPath = "Images/";
        
        private void Awake()
        {
            // Button and toggle labels come from story lines.
            NextPageButton.GetComponentInChildren<TextMeshProUGUI>().text = NextPageLine.Text;
            PreviousPageButton.GetComponentInChildren<TextMeshProUGUI>().text = PreviousPageLine.Text;
            HandWrittenToggle.GetComponentInChildren<TextMeshProUGUI>().text = HandwritingLine.Text;
            ClearWrittenToggle.GetComponentInChildren<TextMeshProUGUI>().text = ClearTextLine.Text;

            ShowText.GetComponentInChildren<TextMeshProUGUI>().text = ShowLine.Text + ":";

        }

        private void OnEnable()
        {
            // The index moves before anything is drawn, so the spread that opens is the one
            // holding the newest entry.
            if (!_hasPlayedLatestEntry)
            {
                SetIndexToLatestEntry();
            }

            // _hasPlayedLatestEntry is only false after AddEntry, so the count check here repeats
            // that guarantee.
            if (!_hasPlayedLatestEntry && _entries.Count > 0)
            {
                PlayLatestEntry();
            }

            PageNumberOne.text = string.Empty;
            PageNumberTwo.text = string.Empty;
            TextEntryOne.text = string.Empty;
            TextEntryTwo.text = string.Empty;
            // Recomputed from DialogManager, so the buttons show what is really playing, including
            // a line just started by PlayLatestEntry.
            _isPlayingEntry = IsPlayingEntry();

            RefreshJournal();
            AudioManager.QueueEvent(OpenSoundEvent);
        }

        private void Update()
        {
            // The else-if chain allows at most one page or handwriting action per frame.
            if (LRInput.GetKeyDown("NextPage") && HasNextPage())
            {
                NextPage();
            }
            else if (LRInput.GetKeyDown("PreviousPage") && HasPreviousPage())
            {
                PreviousPage();
            }
            else if (LRInput.GetKeyDown("ClearText") && _entries.Count > 0)
            {
                ToggleHandwriting();
            }
        }

        /// <summary>
        /// Keeps the two toggles opposite to each other, then redraws the pages in the chosen
        /// style.
        /// </summary>
        private void ToggleHandwriting()
        {
            if (HandWrittenToggle.isOn)
            {
                HandWrittenToggle.isOn = false;
                ClearWrittenToggle.isOn = true;
            }
            else
            {
                HandWrittenToggle.isOn = true;
                ClearWrittenToggle.isOn = false;
            }

            UpdateHandWriting();
        }

        private void UpdateButtons()
        {
            NextPageButton.gameObject.SetActive(HasNextPage());
            PreviousPageButton.gameObject.SetActive(HasPreviousPage());
            UpdateDialogueButtons();
        }
        
        /// <summary>
        /// All buttons are reset first, and then the Listen button of the page whose entry is
        /// playing is swapped for its Stop button. Example: with _currentFirstPageIndex 2 and entry
        /// 3 playing, page two shows Stop. The page-two Listen button only appears when a
        /// right-hand entry exists.
        /// </summary>
        private void UpdateDialogueButtons()
        {
            StopDialogueTwoButton.gameObject.SetActive(false);
            StopDialogueOneButton.gameObject.SetActive(false);
            ListenAgainPageOneButton.gameObject.SetActive(_entries.Count > 0);
            ListenAgainPageTwoButton.gameObject.SetActive(_currentFirstPageIndex + 1 < _entries.Count);

            if (_isPlayingEntry)
            {
                if (_entryIndexPlayingNow == _currentFirstPageIndex)
                {
                    ListenAgainPageOneButton.gameObject.SetActive(false);
                    StopDialogueOneButton.gameObject.SetActive(true);
                }
                else if (_entryIndexPlayingNow == _currentFirstPageIndex + 1)
                {
                    ListenAgainPageTwoButton.gameObject.SetActive(false);
                    StopDialogueTwoButton.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Full redraw of the spread: page content, page numbers, and paging and dialogue buttons.
        /// </summary>
        public void RefreshJournal()
        {    
            UpdateHandWriting();
            UpdatePageNumbers();
            UpdateButtons();
        }

        private void DisablePageImages()
        {
            PageOneImage.SetActive(false);
            PageTwoImage.SetActive(false);
        }

        private void EnablePageImages()
        {
            // A missing image for either page hides that page through SetSprite.
            if (_entries.Count > 0)
            {
                PageOneImage.SetActive(true);
                SetSprite(ref PageOneImage, _entries[_currentFirstPageIndex].LinePath);
                
                if (_currentFirstPageIndex + 1 < _entries.Count)
                {
                    PageTwoImage.SetActive(true);
                    SetSprite(ref PageTwoImage, _entries[_currentFirstPageIndex + 1].LinePath);
                }
                else
                {
                    PageTwoImage.SetActive(false);
                }
            }
            else
            {
                DisablePageImages();
            }
        }

        /// <summary>
        /// Sets an image as page - does not check if image is available in lang option
        /// </summary>
        /// <param name="page">The gameObject of the image to change sprite of</param>
        /// <param name="linePath">The path for the image</param>
        public static bool SetSprite(ref GameObject page, string linePath)
        {
            // The path is relative to a Resources folder, so linePath "x" loads "Images/x".
            var imgPath = _imageFolderPath + linePath;
            var sprite = Resources.Load<Sprite>(imgPath);

            if (sprite != null)
            {
                var image = page.GetComponent<Image>();
                if (image != null)
                {
                    image.sprite = sprite;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A missing sprite hides the page, but a page without an Image component is left
                // as it is; both cases return false.
                page.SetActive(false);
                return false;
            }

            return true;
        }

        private void UpdatePageNumbers()
        {
            // Pages are numbered from 1, so index 2 shows pages 3 and 4.
            PageNumberOne.text = (_currentFirstPageIndex + 1).ToString();
            PageNumberTwo.text = (_currentFirstPageIndex + 2).ToString();
        }

        public void UpdateHandWriting()
        {
            if (HandWrittenToggle.isOn)
            {
                DisableTextEntries();
                EnablePageImages();
            }
            else
            {
                EnableTextEntries();
                DisablePageImages();
            }
        }

        private void EnableTextEntries()
        {
            // With no entries, nothing is changed here; OnEnable has already emptied both texts.
            if (_entries.Count > 0)
            {
                UpdateEntry(TextEntryOne, _currentFirstPageIndex);

                if (_currentFirstPageIndex + 1 < _entries.Count)
                {
                    UpdateEntry(TextEntryTwo, _currentFirstPageIndex + 1);
                }
                else
                {
                    // On an odd final entry the right page is hidden.
                    TextEntryTwo.gameObject.SetActive(false);
                }
            }
        }

        private void UpdateEntry(TextMeshProUGUI text, int index)
        {
            text.gameObject.SetActive(true);
            text.text = _entries[index].Text;
        }

        private void DisableTextEntries()
        {
            TextEntryOne.gameObject.SetActive(false);
            TextEntryTwo.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Selects the last spread. Example: 4 entries give index 2 (entries 2 and 3); 5 entries
        /// give index 4 (entry 4 on its own). It is only reached after AddEntry, so the count is at
        /// least 1 and the index is never negative.
        /// </summary>
        private void SetIndexToLatestEntry()
        {
            if (_entries.Count % 2 == 0)
            {
                _currentFirstPageIndex = _entries.Count - 2;
            }
            else
            {
                _currentFirstPageIndex = _entries.Count - 1;
            }
        }

        #region Entries
        /// <summary>
        /// The new entry is played, and its spread shown, the next time the journal opens.
        /// </summary>
        public void AddEntry(StoryLine text)
        {
            _entries.Add(text);
            _hasPlayedLatestEntry = false;
        }
        #endregion

        #region Pagination
        public void NextPage()
        {
            if (HasNextPage())
            {
                SetNextIndex();
                RefreshJournal();
                AudioManager.QueueEvent(NextPageSoundEvent);
            }
        }

        public void PreviousPage()
        {
            if (HasPreviousPage())
            {
                SetPreviousIndex();
                RefreshJournal();
                AudioManager.QueueEvent(PreviousPageSoundEvent);
            }
        }
        #endregion

        #region Dialog
        /// <summary>
        /// Replays left page or right page entries
        /// </summary>
        /// <param name="pageNumber">1 to replay left page entry, 2 to replay right page entry</param>
        public void ListenAgain(int pageNumber)
        {
            // Page 2 can only be chosen through its button, which UpdateDialogueButtons shows only
            // when a right-hand entry exists.
            switch (pageNumber)
            {
                case 1:
                    PlayDialogue(_currentFirstPageIndex);
                    break;
                case 2:
                    PlayDialogue(_currentFirstPageIndex + 1);
                    break;
                default:
                    Debug.LogWarning("ReadAgain function parameter needs to be 1 or 2!");
                    break;
            }

            UpdateDialogueButtons();
        }
        #endregion

        #region Helper Functions
        private void SetNextIndex()
        {
            _currentFirstPageIndex += 2;
        }

        private void SetPreviousIndex()
        {
            _currentFirstPageIndex -= 2;
        }

        private bool HasPreviousPage()
        {
            return _currentFirstPageIndex > 0;
        }

        private bool HasNextPage()
        {
            // True while a further spread exists. Example: 5 entries at index 2 gives 4 < 5, so
            // true; at index 4 it gives 6 < 5, so false.
            return _currentFirstPageIndex + 2 < _entries.Count;
        }
        #endregion

        #region Dialog Helper
        /// <summary>
        /// Marks the newest entry as played, so reopening the journal does not repeat it.
        /// </summary>
        private void PlayLatestEntry()
        {
            PlayDialogue(_entries.Count - 1);
            _hasPlayedLatestEntry = true;
        }

        private void PlayDialogue(int index)
        {
            StopCoroutine(WaitDialogue());
            // Starts the entry's line for Marie; its LinePath also names the dialogue.
            DialogManager.PlayDialog(DialogSpeaker.Marie, _entries[index].LinePath);
            _entryIndexPlayingNow = index;
            _isPlayingEntry = true;
            StartCoroutine(WaitDialogue());
        }

        private bool IsPlayingEntry()
        {
            // Counts as playing while Marie's line for that entry is active or the dialogue volume
            // is still fading.
            return (_entryIndexPlayingNow >= 0)
                && (DialogManager.IsPlayingMarieLine(_entries[_entryIndexPlayingNow].LinePath) || DialogManager.IsFadingVolume);
        }

        /// <summary>
        /// Checks every 0.3 seconds until playback ends, then redraws the dialogue buttons so Stop
        /// turns back into Listen.
        /// </summary>
        private IEnumerator WaitDialogue()
        {
            while (_isPlayingEntry)
            {
                yield return new WaitForSeconds(0.3f);
                _isPlayingEntry = IsPlayingEntry();
            }

            UpdateDialogueButtons();
        }

        /// <summary>
        /// Clears the playing index, so IsPlayingEntry returns false and the buttons show Listen
        /// again.
        /// </summary>
        public void StopDialogue()
        {
            DialogManager.StopDialog(DialogSpeaker.Marie);
            StopCoroutine(WaitDialogue());
            _entryIndexPlayingNow = -1;
            _isPlayingEntry = false;
            UpdateDialogueButtons();
        }
        #endregion
    }
}
