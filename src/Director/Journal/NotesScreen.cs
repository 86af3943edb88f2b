/*
 * Keeps the notes the player has found, one list per category, and shows them as a notebook page
 * with category tabs and a pool of note buttons for the selected category. AddNote and Load fill
 * the lists and set a dirty flag. RefreshNotes runs when the page is enabled or a tab is chosen;
 * it sorts the current category, relabels the note buttons and rebuilds the tabs. Initialize has
 * to run before any of this, so each entry point calls it first. Save writes note asset names plus
 * the selected category, and Load reads them back once.
 */
using System.Collections.Generic;
using System.Linq;
using Director.Story;
using UI;
using Game;
using Sound;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Director.Journal
{
    public class NotesScreen : MonoBehaviour
    {
        /// <summary>
        /// The values index _noteEntries directly and the selected category is saved as its int, so
        /// a renumbered member would load into the wrong list; None (-1) is clamped to the Campfire
        /// list by GetListIndex.
        /// </summary>
        public enum NoteCategory // NEVER CHANGE THE NUMERIC VALUES~!
        {
            None            = -1,
            Campfire        =  0,
            Maze            =  1,
            Garden          =  2,
            Estate          =  3,
            Courtyard       =  4,
            Rootcellar      =  5,
            Basement        =  6,
            Attic           =  7,
            Lake            =  8,
            Laundry         =  9,
            PuzzleBox       = 10,
            TypeyMystery    = 11,
            KidsDrawings    = 12,
            Count           = 13
        }

        /// <summary>
        /// Groups notes that are read in order; NextPartInSeries and PreviousPartInSeries match on
        /// it together with NumberInSeries.
        /// </summary>
        public enum NoteSeries
        {
            None = 0,
            MazeLoreTotem,
            MazeWorkersLetter,
            AboutTheKids,
            NellieLore
        }

        public GameObject NoteButtons;
        public GameObject NoteCategoryButtons;
        public SoundEvent OpenSoundEvent;
        public Button NotesButton;
        public Button JournalButton;
        public TextMeshProUGUI NoEntriesText;
        public StoryLine NoEntriesLine;

        /// <summary>
        /// Localized tab labels, one per category, picked by GetCategoryAsText.
        /// </summary>
        public StoryLine CampfireName;
        public StoryLine MazeName;
        public StoryLine GardenName;
        public StoryLine EstateName;
        public StoryLine CourtyardName;
        public StoryLine RootcellarName;
        public StoryLine BasementName;
        public StoryLine AtticName;
        public StoryLine LakeName;
        public StoryLine LaundryName;
        public StoryLine PuzzleBoxName;
        public StoryLine TypeyMysteryName;
        public StoryLine KidsDrawingsName;
        public NotebookScreen NotebookScreen;

        /// <summary>
        /// Prompts for controller tab switching; RefreshNotes shows them only when more than one
        /// tab is visible.
        /// </summary>
        public GameObject ControllerNextSymbol;
        public GameObject ControllerPreviousSymbol;
        
        private bool _initialized;
        private bool _hasNotes;
        private bool _hasLoaded;

        /// <summary>
        /// One list per category, indexed by the enum value; Initialize adds Count empty lists, so
        /// every category has a list before its first note arrives.
        /// </summary>
        private List<List<NoteData>>    _noteEntries     = new List<List<NoteData>>((int)NoteCategory.Count);
        /// <summary>
        /// Pool of note buttons, replaced by the children found in Initialize; entry N of the
        /// current category's sorted list is shown on button N.
        /// </summary>
        private List<Button>            _noteButtons     = new List<Button>(totalEntries);
        public  List<Button>            _categoryButtons = new List<Button>((int)NoteCategory.Count);
        private NoteCategory            _currentCategory = NoteCategory.None;

        /// <summary>
        /// Starts true so the first RefreshNotes builds the buttons; set again by any change to the
        /// lists or to the selected category.
        /// </summary>
        private bool                    _notesHasChanged = true;
        private int                     _activeTabs = 0;
        private const int               totalEntries = 30;

        /// <summary>
        /// Each time the page opens it rebuilds if anything changed, then plays the open sound.
        /// </summary>
        private void OnEnable()
        {
            Initialize();
            RefreshNotes();
            AudioManager.QueueEvent(OpenSoundEvent);
        }

        private void Initialize()
        {
            if (!_initialized)
            {
                // AddNote and Load can come while the notebook is closed, so here and where the
                // buttons are labelled, closed objects count too.
                _noteButtons = NoteButtons.GetComponentsInChildren<Button>(true).ToList();

                // Every note button stays hidden until RefreshNotes shows the ones it fills.
                DisableButtons();

                for (int i = 0; i < (int) NoteCategory.Count; i++)
                {
                    _noteEntries.Add(new List<NoteData>(totalEntries));
                }

                _categoryButtons = NoteCategoryButtons.GetComponentsInChildren<Button>(true).ToList();
                UpdateCategoryButtons();

                NoEntriesText.text = NoEntriesLine.Text;

                _initialized = true;
            }
        }

        /// <summary>
        /// Hides every tab, then hands tabs out in category order to non-empty categories only, so
        /// there are no gaps: with notes only in Maze and Lake, tab 0 shows Maze, tab 1 shows Lake
        /// and _activeTabs ends at 2. The selected category's tab is made non-interactable, which
        /// Update uses to find the current tab; the others get listeners that switch category,
        /// report the click to the notebook and move controller focus.
        /// </summary>
        private void UpdateCategoryButtons()
        {
            _activeTabs = 0;
            foreach (var _categoryButton in _categoryButtons)
            {
                Button button = _categoryButton.GetComponent<Button>();
                button.interactable = true;
                _categoryButton.gameObject.SetActive(false);
            }

            for (var i = 0; i < _noteEntries.Count; i++)
            {
                if (_noteEntries[i].Count > 0)
                {
                    var            button    = _categoryButtons[_activeTabs];
                    NoteCategory   category  = (NoteCategory) i;
                    button.gameObject.SetActive(true);
                    TextMeshProUGUI textmesh = button.GetComponentInChildren<TextMeshProUGUI>(true);
                    textmesh.text = GetCategoryAsText(category);

                    if (category == _currentCategory)
                    {
                        button.interactable = false;
                    }
                    else
                    {
                        button.onClick.RemoveAllListeners();
                        // category is a new local on each pass, so each listener keeps its own
                        // category rather than the loop's last one.
                        button.onClick.AddListener(() => { SetCurrentCategory(category); });
                        button.onClick.AddListener(() => { NotebookScreen.ButtonClicked(); });
                        button.onClick.AddListener(SelectFirstButton);
                    }

                    _activeTabs++;
                }
            }
        }

        /// <summary>
        /// The tab loop only passes values 0 to Count-1; a value outside the enum falls to the
        /// default.
        /// </summary>
        private string GetCategoryAsText(NoteCategory noteCategory)
        {
            switch (noteCategory)
            {
                case NoteCategory.None:
                    return "Unsorted";
                case NoteCategory.Campfire:
                    return CampfireName.Text;
                case NoteCategory.Maze:
                    return MazeName.Text;
                case NoteCategory.Garden:
                    return GardenName.Text;
                case NoteCategory.Estate:
                    return EstateName.Text;
                case NoteCategory.Courtyard:
                    return CourtyardName.Text;
                case NoteCategory.Rootcellar:
                    return RootcellarName.Text;
                case NoteCategory.Basement:
                    return BasementName.Text;
                case NoteCategory.Attic:
                    return AtticName.Text;
                case NoteCategory.Lake:
                    return LakeName.Text;
                case NoteCategory.Laundry:
                    return LaundryName.Text;
                case NoteCategory.PuzzleBox:
                    return PuzzleBoxName.Text;
                case NoteCategory.TypeyMystery:
                    return TypeyMysteryName.Text;
                case NoteCategory.KidsDrawings:
                    return KidsDrawingsName.Text;
                default:
                    return "Error";
            }
        }

        /// <summary>
        /// Rebuilds only when something changed since the last refresh; the empty-entries text and
        /// the controller prompts are updated on every call.
        /// </summary>
        private void RefreshNotes()
        {
            if (_notesHasChanged)
            {
                if (_noteEntries.Count > 0)
                {
                    DisableButtons();

                    // None clamps to index 0, so before any note sets a category the Campfire list
                    // is shown.
                    var index = GetListIndex(_currentCategory);
                    // Sorting by displayed name makes the buttons alphabetical, and the sorted
                    // list replaces the stored one, so Save and the series lookups see the same
                    // order.
                    _noteEntries[index] = _noteEntries[index].OrderBy(n => n.Name.Text).ToList();
                    for (var count = 0; count < _noteEntries[index].Count; count++)
                    {
                        SetTextToButton(index, count);
                    }
                }

                UpdateCategoryButtons();

                _notesHasChanged = false;
            }

            NoEntriesText.enabled = !_hasNotes;

            ControllerNextSymbol.SetActive(_activeTabs > 1);
            ControllerPreviousSymbol.SetActive(_activeTabs > 1);
        }

        /// <summary>
        /// Binds one note to the pool button at the same index as the note's position in the sorted
        /// list; old listeners are removed first because buttons are reused across categories.
        /// </summary>
        private void SetTextToButton(int currentListIndex, int currentEntryIndex)
        {
            var note = _noteEntries[currentListIndex][currentEntryIndex];
            _noteButtons[currentEntryIndex].gameObject.SetActive(true);
            _noteButtons[currentEntryIndex].GetComponentInChildren<Text>(true).text = note.Name.Text;

            var e = note;
            _noteButtons[currentEntryIndex].onClick.RemoveAllListeners();
            _noteButtons[currentEntryIndex].onClick.AddListener(() => { SendText(e); });
            _noteButtons[currentEntryIndex].onClick.AddListener(() => { NotebookScreen.ButtonClicked(); });
        }

        private void DisableButtons()
        {
            foreach (var button in _noteButtons)
            {
                button.gameObject.SetActive(false);
            }
        }

        #region Public API

        /// <summary>
        /// Looks up the window handler on the root object named UI on each call and hands it the
        /// note to display.
        /// </summary>
        public void SendText(NoteData entry)
        {
            var win = GameObject.Find("/UI").GetComponent<GUIWindowHandler>();
            win.ShowNote(entry, string.Empty, true, false);
        }

        /// <summary>
        /// Adds the note unless one with the same line path is already in its category's list, and
        /// returns true only when it was added. Initialize runs first because this can arrive
        /// before the page was ever opened. The very first note picks the selected category, so
        /// opening the notebook lands on a tab with content.
        /// </summary>
        public bool AddNote(NoteData note)
        {
            Initialize();

            int entryListIndex = GetListIndex(note.Category);

            var found = _noteEntries[entryListIndex].Find(s => s.Name.LinePath.Equals(note.Name.LinePath));
            if (found == null)
            {
                _noteEntries[entryListIndex].Add(note);
                _notesHasChanged = true;

                if (!_hasNotes)
                    _currentCategory = note.Category;
                _hasNotes = true;
                return true;
            }

            _hasNotes = true;
            return false;
        }

        /// <summary>
        /// Turns a category into its list index; None (-1) becomes 0.
        /// </summary>
        private int GetListIndex(NoteCategory category)
        {
            var index = (int) category;
            index = Mathf.Clamp(index, 0, (int) NoteCategory.Count);
            return index;
        }

        /// <summary>
        /// Called by tab listeners; forcing the dirty flag makes the refresh re-sort and relabel
        /// even when no note was added.
        /// </summary>
        public void SetCurrentCategory(NoteCategory category)
        {
            _currentCategory = category;
            _notesHasChanged = true;
            RefreshNotes();
        }

        /// <summary>
        /// Finds the note numbered one higher in the same series within the given category;
        /// List.Find gives null when there is none, as at the last part.
        /// </summary>
        public NoteData NextPartInSeries(NoteCategory category, NoteSeries series, int number)
        {
            return _noteEntries[(int) category].Find(n => n.PartOfSeries == series && n.NumberInSeries == (number + 1));
        }
        
        /// <summary>
        /// Same search one number lower; null before the first part.
        /// </summary>
        public NoteData PreviousPartInSeries(NoteCategory category, NoteSeries series, int number)
        {
            return _noteEntries[(int) category].Find(n => n.PartOfSeries == series && n.NumberInSeries == (number - 1));
        }
        
        #endregion

        #region Saving and Loading

        /// <summary>
        /// Writes every found note's asset name followed by a semicolon, for example
        /// "LetterA;LetterB;", across all categories in list order, plus the selected category as
        /// its int value.
        /// </summary>
        public void Save(SaveGame.SaveData saveData)
        {
            var sb = new System.Text.StringBuilder(1024);
            foreach (var list in _noteEntries)
            {
                foreach (var note in list)
                {
                    sb.AppendFormat("{0};", note.name);
                }
            }

            saveData.Put("Notes", sb.ToString());
            saveData.Put("NotesCurrentCategory", (int)_currentCategory);
        }

        /// <summary>
        /// Runs once per instance; later calls return at once. Saved names are matched against
        /// every NoteData asset under the Resources folder Notes, and names with no matching asset
        /// are skipped. The saved category is restored before the lists so the refresh shows that
        /// tab.
        /// </summary>
        public void Load(SaveGame.SaveData saveData)
        {
            if (_hasLoaded)
                return;

            Initialize();

            var notes = saveData.GetString("Notes", string.Empty).Split(';');
            _currentCategory = (NoteCategory)saveData.GetInt("NotesCurrentCategory", (int)_currentCategory);
            
            if (notes.Length >= 1)
            {
                var allNotes = Resources.LoadAll<NoteData>("Notes");
                foreach (var note in notes)
                {
                    // The trailing semicolon written by Save leaves an empty last piece after
                    // Split.
                    if (note.Length == 0)
                        continue;

                    var n = allNotes.FirstOrDefault(p=> p.name == note);
                    if (n != null)
                    {
                        _noteEntries[GetListIndex(n.Category)].Add(n);
                        _hasNotes = true;
                        _notesHasChanged = true;
                    }
                }
            }

            _notesHasChanged = true;
            RefreshNotes();
            _hasLoaded = true;
        }
        
        /// <summary>
        /// Compares by reference against every category list.
        /// </summary>
        public bool HasFoundNote(NoteData note)
        {
            return _noteEntries.Any(p => p.Any(o => o == note));
        }

        #endregion

        /// <summary>
        /// With a controller, the Notes button moves one tab back and the Objectives button one tab
        /// forward. The current tab is the active one that is not interactable, and invoking a
        /// neighbour's onClick runs the listeners set in UpdateCategoryButtons. When the current
        /// tab is in the first slot, Notes does nothing.
        /// </summary>
        private void Update()
        {
            // Switch tabs ... ... ...
            if (LRInput.HasController())
            {
                if (LRInput.GetButtonDown("Notes"))
                {
                    for (var i = 0; i < _categoryButtons.Count; i++)
                    {
                        var b = _categoryButtons[i];
                        if (b.gameObject.activeInHierarchy && !b.GetComponent<Button>().interactable)
                        {
                            if (i - 1 >= 0)
                                _categoryButtons[i - 1].GetComponent<Button>().onClick.Invoke();
                            break;
                        }
                    }
                }
                else if (LRInput.GetButtonDown("Objectives"))
                {
                    for (var i = 0; i < _categoryButtons.Count; i++)
                    {
                        var b = _categoryButtons[i];
                        if (b.gameObject.activeInHierarchy && !b.GetComponent<Button>().interactable)
                        {
                            if (i + 1 < _categoryButtons.Count)
                                _categoryButtons[i + 1].GetComponent<Button>().onClick.Invoke();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves controller focus to the first note button, only when a controller is in use and
        /// that button is showing.
        /// </summary>
        public void SelectFirstButton()
        {
            if (LRInput.HasController() && _noteButtons.Count > 0 && _noteButtons[0].gameObject.activeInHierarchy)
            {
                var eventObject = GameObject.Find("/EventSystem");
                if (eventObject)
                {
                    var eventSystem = eventObject.GetComponent<UnityEngine.EventSystems.EventSystem>();
                    if (eventSystem)
                    {
                        eventSystem.SetSelectedGameObject(null);
                    }
                }

                _noteButtons[0].Select();
            }
        }
    }
}
