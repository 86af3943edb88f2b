/*
 * Shows a single note page by page. ReadNote resets the screen for a note and calls UpdateNote,
 * which fills the text and page image for the current page index, looks up linked series parts
 * through NotesScreen and then shows or hides the page buttons. SetNextPage and SetPreviousPage
 * move the index within the note's pages and, once those run out, open a linked part through
 * ReadNote; Update maps controller buttons onto the same calls. The new-note flag, close event and
 * save flag that ReadNote stores are acted on only when the object is disabled.
 */
using System;
using Director;
using Director.Journal;
using Game;
using Sound;
using SaveGame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    public class ReadNoteScreen : MonoBehaviour
    {
        public enum NoteTextType { OnlyText, OnlyImage, TextWithImage }
        /// <summary>
        /// Indexes StoryPages with the current page index, so it can only be read after ReadNote
        /// has set a note.
        /// </summary>
        public string CurrentNoteText { get { return _currentNote.StoryPages[_currentPageIndex].Text; } }

        public TextAnchor CurrentNoteOverlayAnchor { get { return _currentNote.OverlayAnchor; } }

        public NotesScreen NotesScreen;
        public Text Text;
        public GameObject PageImage;
        public Button NextPageButton;
        public Button PreviousPageButton;
        public Button CloseButton;
        public Image LetterBackground;
        private NoteData _currentNote;
        /// <summary>
        /// Index into the current note's StoryPages; ReadNote resets it to 0 and the paging methods
        /// clamp it to the last page.
        /// </summary>
        private int _currentPageIndex;
        public Director.Story.StoryLine TextOnNewNote;
        public Vector2 TextOnNewNoteOffset;
        /// <summary>
        /// Set by ReadNote and cleared once OnDisable has shown the hint, so the hint appears once
        /// per new note.
        /// </summary>
        private bool _isNewNote;
        private  bool _saveOnClose;
        public float TextOnNewNoteTime = 5f;
        public GameObject ClearTextOverlay;
        public GameObject ClearTextOverlayButton;
        public GameObject ClearTextReturnButton;
        /// <summary>
        /// Linked parts found by UpdateNote; both are null when the note is not in a series or
        /// NotesScreen is inactive, which keeps paging within the note's own pages.
        /// </summary>
        private NoteData _nextPartInSeries;
        private NoteData _previousPartInSeries;
        public SoundEvent NextPageSound;
        public SoundEvent PreviousPageSound;
        /// <summary>
        /// Named by ReadNote and run by OnDisable when it is non-empty.
        /// </summary>
        private string _eventOnClose;

        private void Awake()
        {
        }

        /// <summary>
        /// Runs the actions that ReadNote deferred until closing, in this order: the new-note hint
        /// with the button bound to Notes, the close event, a save, and then focus back to the note
        /// list if that list is still open.
        /// </summary>
        private void OnDisable()
        {
            if (_isNewNote)
            {
                UI.ScreenText.ShowText(TextOnNewNote.Text + "["+ LRInput.GetAssignButtonTo("Notes")+ "]", TextOnNewNoteOffset, TextOnNewNoteTime, TextAnchor.MiddleCenter, "Notes");
                _isNewNote = false;
            }

            if (_eventOnClose.Length > 0)
            {
                Manuscriptor.RunEvent(_eventOnClose);
            }

            if (_saveOnClose)
            {
                SaveGameManager.SaveGame(string.Empty);
            }

            if (GUIWindowHandler.Instance.NoteScreen.gameObject.activeInHierarchy)
            {
                GUIWindowHandler.Instance.NoteScreen.GetComponent<ControllerInMenu>().RegainFocus();
            }
        }

        /// <summary>
        /// Resets the overlay, background and sound for the note, activates the screen and shows
        /// page 0. SetNextPage and SetPreviousPage also call it, with isNewNote false, to jump to a
        /// linked part, so ReadSound plays there instead of FirstTimeSound and EventOnOpen runs
        /// again.
        /// </summary>
        public void ReadNote(NoteData note, bool isNewNote = true, string eventOnClose = "", bool saveOnClose = false)
        {
            ClearTextOverlay.SetActive(false);
            _isNewNote = isNewNote;
            _eventOnClose = eventOnClose;

            LetterBackground.color = Color.white;
            ClearTextOverlayButton.SetActive(!note.DisableTextOverlay);
            _saveOnClose = saveOnClose;
            // The first background image goes with page 0; the paging methods swap in the image at
            // the new page index when the note has one.
            if (note.BackgroundImages.Count > 0)
            {
                LetterBackground.sprite = note.BackgroundImages[0];
                LetterBackground.gameObject.SetActive(true);
            }
            else
            {
                LetterBackground.gameObject.SetActive(false);
            }
            gameObject.SetActive(true);
            _currentNote = note;
            _currentPageIndex = 0;
            if (note.EventOnOpen.Length > 0)
            {
                Manuscriptor.RunEvent(note.EventOnOpen);
            }

            // FirstTimeSound is used only for a new note whose event ID is non-zero; otherwise
            // ReadSound plays if it is set, and a note with neither plays nothing.
            if (_isNewNote && note.FirstTimeSound.EventID > 0)
            {
                AudioManager.QueueEvent(note.FirstTimeSound);
            }
            else if(note.ReadSound.EventID > 0)
            {
                AudioManager.QueueEvent(note.ReadSound);
            }

            UpdateNote();
        }

        /// <summary>
        /// Shows the current page according to the note's type and refreshes the series links
        /// before setting the button states, because HasNextPage and HasPreviousPage read those
        /// links.
        /// </summary>
        private void UpdateNote()
        {
            switch (_currentNote.NoteTextType)
            {
                case NoteTextType.OnlyText:
                    PageImage.SetActive(false);
                    Text.gameObject.SetActive(true);
                    Text.text = _currentNote.StoryPages[_currentPageIndex].Text;

                    Text.color = _currentNote.FontColor;
                    Text.alignment = _currentNote.Anchor;
                    Text.fontSize = _currentNote.FontSize;

                    Text.font = _currentNote.Font;
                    break;

                case NoteTextType.OnlyImage:
                    DisableTextEntry();
                    EnablePageImage();
                    break;
                case NoteTextType.TextWithImage:
                    Text.gameObject.SetActive(true);
                    Text.text = _currentNote.StoryPages[_currentPageIndex].Text;

                    Text.color = _currentNote.FontColor;
                    Text.alignment = _currentNote.Anchor;
                    Text.fontSize = _currentNote.FontSize;
                    Text.font = _currentNote.Font;

                    EnablePageImage();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // A PartOfSeries of 0 means the note is in no series; links are looked up only while
            // the NotesScreen list is active.
            if (_currentNote.PartOfSeries != 0 && NotesScreen.gameObject.activeInHierarchy)
            {
                _nextPartInSeries = NotesScreen.NextPartInSeries(_currentNote.Category, _currentNote.PartOfSeries, _currentNote.NumberInSeries);
                _previousPartInSeries = NotesScreen.PreviousPartInSeries(_currentNote.Category, _currentNote.PartOfSeries, _currentNote.NumberInSeries);
            }
            else
            {
                _nextPartInSeries = null;
                _previousPartInSeries = null;
            }
            NextPageButton.gameObject.SetActive(HasNextPage());
            PreviousPageButton.gameObject.SetActive(HasPreviousPage());
        }

        /// <summary>
        /// True when a later page or a linked next part exists, but never for a note with no pages.
        /// Example: a note with 3 pages at index 2 gives true only if it has a next part.
        /// </summary>
        private bool HasNextPage()
        {
            return (_currentNote.StoryPages.Count > 0 &&
                    (_currentPageIndex < _currentNote.StoryPages.Count - 1 || _nextPartInSeries != null));
        }

        private bool HasPreviousPage()
        {
            return (_currentNote.StoryPages.Count > 0 &&
                    (_currentPageIndex > 0 || _previousPartInSeries != null));
        }
        /// <summary>
        /// Shows the page image only when a sprite loads from the page's LinePath, tinted with
        /// ImageColor and scaled evenly by ImageSizeMultiplier; in every other case the image is
        /// hidden.
        /// </summary>
        private void EnablePageImage()
        {
            if (_currentNote != null && _currentNote.StoryPages.Count > 0)
            {
                //Load the image and check if it has an image. If not, don't show it at all
                if (JournalScreen.SetSprite(ref PageImage, _currentNote.StoryPages[_currentPageIndex].LinePath))
                {
                    PageImage.SetActive(true);

                    PageImage.GetComponent<Image>().color = _currentNote.ImageColor;
                    PageImage.transform.localScale = new Vector3(_currentNote.ImageSizeMultiplier, _currentNote.ImageSizeMultiplier, _currentNote.ImageSizeMultiplier);
                }
                else
                {
                    PageImage.SetActive(false);
                }
            }
            else
            {
                PageImage.SetActive(false);
            }
        }

        private void DisableTextEntry()
        {
            Text.gameObject.SetActive(false);
        }

        public void SetNextPage()
        {
            // The note's own pages come first; past its last page a linked next part is opened.
            if (_currentPageIndex < _currentNote.StoryPages.Count - 1 || _nextPartInSeries == null)
            {
                // Incrementing and then clamping means that at the last page with no next part the
                // index stays put: 3 pages at index 2 gives 3, which is clamped back to 2. The
                // page sound still plays.
                _currentPageIndex++;
                _currentPageIndex = Mathf.Clamp(_currentPageIndex, 0, _currentNote.StoryPages.Count - 1);
                UpdateNote();

                // The background changes only when the note has an image for this page; otherwise
                // the previous image stays.
                if (_currentNote.BackgroundImages.Count > _currentPageIndex)
                {
                    LetterBackground.sprite = _currentNote.BackgroundImages[_currentPageIndex];
                }

                AudioManager.QueueEvent(NextPageSound);
            }
            else
            {
                // The next part opens as a note that is not new and starts at its own page 0.
                ReadNote(_nextPartInSeries,false);
            }
        }

        /// <summary>
        /// Mirrors SetNextPage: it steps back and clamps at 0, or at page 0 opens the previous
        /// part, which ReadNote also starts at its first page.
        /// </summary>
        public void SetPreviousPage()
        {
            if (_currentPageIndex > 0 || _previousPartInSeries == null)
            {
                _currentPageIndex--;
                _currentPageIndex = Mathf.Clamp(_currentPageIndex, 0, _currentNote.StoryPages.Count - 1);
                UpdateNote();

                if (_currentNote.BackgroundImages.Count > _currentPageIndex)
                {
                    LetterBackground.sprite = _currentNote.BackgroundImages[_currentPageIndex];
                }

                AudioManager.QueueEvent(PreviousPageSound);
            }
            else
            {
                ReadNote(_previousPartInSeries, false);
            }

        }

        /// <summary>
        /// Handles controller input only, using the same HasNextPage and HasPreviousPage checks as
        /// the buttons. While the clear-text overlay is active, only ClearText is read, and it
        /// returns from the overlay.
        /// </summary>
        private void Update()
        {
            if (LRInput.HasController())
            {
                //Skip input check if clearing text in case user has set the input to the same button
                if (!ClearTextOverlay.activeInHierarchy)
                {
                    if (LRInput.GetButtonDown("NextPage") && HasNextPage())
                    {
                        SetNextPage();
                    }
                    else if (LRInput.GetButtonDown("PreviousPage") && HasPreviousPage())
                    {
                        SetPreviousPage();
                    }
                    else if (LRInput.GetButtonDown("ClearText") && !_currentNote.DisableTextOverlay)
                    {
                        // Invokes the button's onClick so that controller and mouse run the same
                        // handlers.
                        ClearTextOverlayButton.GetComponent<Button>().onClick.Invoke();
                    }
                }
                else if(LRInput.GetButtonDown("ClearText"))
                {
                    ClearTextReturnButton.GetComponent<Button>().onClick.Invoke();
                }
            }

        }

    }
}
