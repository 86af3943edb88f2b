/*
 * Routes in-game window input. Each frame, once a loading wait has passed, it reads Cancel,
 * ControllerBack and the Inventory, Notes, Hints and Objectives buttons, and opens or closes
 * windows by toggling their GameObjects. Windows are mutually exclusive: opening one first calls
 * CloseAllWindows, and CanOpenNotebook and CanOpenInventory refuse while dialog options, the
 * in-game menu or a lock-code window is up. Escape closes the innermost layer first. The in-game
 * menu is toggled only when nothing was escaped and no SwitchScreenStack is active among the
 * children. Other code uses the static Instance to show notes, dialog options or lock-code entry,
 * or to quit.
 */
using System.Collections;
using UnityEngine;
using Director.Inventory;
using Sound;
using Director;
using Director.Journal;
using Characters.Player;
using Game;
using Game.CampFire;
using UnityEngine.SceneManagement;

namespace UI
{
	/// <summary>
	/// This is a component that handles most of the input.
	/// </summary>
	public class GUIWindowHandler : MonoBehaviour
	{
		public enum GUIScreenType
		{
			Inventory,
			Notes,
			Hints,
		}
		/// <summary>
		/// Assigned in Start, so it stays null until this component's Start has run.
		/// </summary>
		public static GUIWindowHandler Instance;

		/// <summary>
		/// The top level menu "In game menu"
		/// </summary>
		public Transform InGameMenu;

		/// <summary>
		/// The inventory Window
		/// </summary>
		public Transform InventoryWindow;

		/// <summary>
		/// The inner screens in the notebook window
		/// </summary>
		public NotesScreen NoteScreen;
		public ReadNoteScreen ReadNoteScreen;
		public HintScreen HintScreen;
		public ObjectivesScreen ObjectivesScreen;
		public TypeyConversationScreen TypeyConversationScreen;
		public Transform DialogOptionsWindow;
		public Transform EnterLockCodeWindow;
		public Transform EnterLockCodeGardenWindow;
		public Transform CreditsWindow;

		//Top level component on background that draws the notes screen
		private Transform _notesWindow;
		private Transform _notebookWindow;

		private InventoryScreen _inventory;
		private EnterLockCodeScreen _enterLockCodeScreen;
		private EnterLockCodeScreen _enterLockCodeGardenScreen;

		//This is the outer notebook window
		private NotebookScreen _notebookScreen;
		private bool _hasEscapedWindow;
		private bool _canUseInput;
		/// <summary>
		/// True if any tracked window is active in the hierarchy. The dialog options window counts
		/// only when LRInput reports a controller.
		/// </summary>
		public bool HasWindowOpen
		{
			get { return IsMenuOpen(InGameMenu) ||
							IsMenuOpen(ReadNoteScreen) ||
							IsMenuOpen(InventoryWindow) ||
							IsMenuOpen(EnterLockCodeWindow) ||
							IsMenuOpen(EnterLockCodeGardenWindow) ||
							IsMenuOpen(_notesWindow) ||
							IsMenuOpen(HintScreen) ||
							IsMenuOpen(ObjectivesScreen) ||
							IsMenuOpen(TypeyConversationScreen) ||
							IsMenuOpen(CreditsWindow) ||
							(IsMenuOpen(DialogOptionsWindow) && LRInput.HasController());
			}
		}
		/// <summary>
		/// Unity's bool conversion makes an unassigned or destroyed component count as closed.
		/// </summary>
		private bool IsMenuOpen(Component menu)
		{
			return menu && menu.gameObject.activeInHierarchy;
		}

		public bool IsReadingNote()
		{
			return ReadNoteScreen && ReadNoteScreen.gameObject.activeInHierarchy;
		}

		public bool IsInMenu()
		{
			return IsMenuOpen(InGameMenu);
		}

		public Canvas Canvas;
		public SoundEvent OnClickSoundEvent;
		void Start()
		{
			// The windows start closed, so their screens are looked up among inactive objects too.
			_enterLockCodeScreen = EnterLockCodeWindow.GetComponentInChildren<EnterLockCodeScreen>(true);
			_enterLockCodeGardenScreen = EnterLockCodeGardenWindow.GetComponentInChildren<EnterLockCodeScreen>(true);
			_inventory = InventoryWindow.GetComponentInChildren<Director.Inventory.InventoryScreen>(true);
			var camera = Canvas.worldCamera;
			Canvas.worldCamera = null;
			Canvas.worldCamera = camera;
			_notesWindow = NoteScreen.transform;
			// The notebook window must be the direct parent of the notes screen and carry the
			// NotebookScreen component.
			_notebookWindow = _notesWindow.parent;
			_notebookScreen = _notebookWindow.GetComponent<NotebookScreen>();
			Instance = this;
			StartCoroutine(WaitForLoading());
		}

		/// <summary>
		/// Input stays off for at least 1.5 seconds: one second, then as long as SceneLoader
		/// reports scenes loading, then another half second.
		/// </summary>
		IEnumerator WaitForLoading()
		{
			_canUseInput = false;
			yield return new WaitForSeconds(1.0f);
			while (SceneLoader.Instance.IsLoadingScenes())
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.5f);
			_canUseInput = true;
		}

		void Update()
		{
			// ScreenText is disabled only on frames where HandleInput handled a window button and
			// some window is still open afterwards.
			if (_canUseInput && HandleInput() && HasWindowOpen)
			{
				ScreenText.DisableText();
			}
		}

		bool HandleInput()
		{
			// Reset each frame. HandleEscapeInput sets it when an escape closed something or the
			// player is in a puzzle, which keeps that same press from toggling the in-game menu.
			_hasEscapedWindow = false;
			bool lineWaitingTime = false;
			if (LRInput.GetButtonDown("Cancel"))
			{
				HandleEscapeInput();
				lineWaitingTime = true;
			}
			else if (LRInput.GetButtonDown("ControllerBack"))
			{
				HandleEscapeInput();
				lineWaitingTime = true;
			}
			else if (LRInput.GetButtonDown("Inventory"))
			{
				ToggleInventory();
				lineWaitingTime = true;
			}
			else if (LRInput.GetButtonDown("Notes"))
			{
				ToggleNotes();
				lineWaitingTime = true;
			}
			else if (LRInput.GetButtonDown("Hints"))
			{
				ToggleHints();
				lineWaitingTime = true;
			}
			else if (LRInput.GetButtonDown("Objectives"))
			{
				ToggleObjectives();
				lineWaitingTime = true;
			}
			// GetComponentInChildren without arguments finds only active objects, so an active
			// SwitchScreenStack child blocks menu toggling here.
			if (GetComponentInChildren<SwitchScreenStack>() == null && !_hasEscapedWindow)
			{
				// In builds Cancel alone toggles the menu; in the editor Left Shift must also be
				// held. ControllerBack can only close it.
				if (LRInput.GetButtonDown("Cancel") && (!Application.isEditor || Input.GetKey(KeyCode.LeftShift)))
				{
					InGameMenu.gameObject.SetActive(!InGameMenu.gameObject.activeInHierarchy);
				}
				else if (InGameMenu.gameObject.activeSelf && LRInput.GetButtonDown("ControllerBack"))
				{
					InGameMenu.gameObject.SetActive(false);
				}
			}
			// True whenever one of the six buttons was pressed, even if nothing opened or closed.
			return lineWaitingTime;
		}

		void ToggleNotes()
		{
			// With a controller, the notes, hints and objectives buttons do nothing while any
			// notebook page is showing.
			if (LRInput.HasController() && _notebookScreen.gameObject.activeInHierarchy)
			{
				return;
			}
			// If a note is being read over the notes list, this branch is skipped. Provided
			// nothing else blocks the notebook, the notes list is then reopened and the note
			// closed.
			if (_notesWindow.gameObject.activeInHierarchy && !ReadNoteScreen.gameObject.activeInHierarchy)
			{
				CloseAllWindows();
			}
			else if (CanOpenNotebook())
			{
				CloseAllWindows();
				OpenNotes();
			}
		}

		void ToggleHints()
		{
			if (LRInput.HasController() && _notebookScreen.gameObject.activeInHierarchy)
			{
				return;
			}
			if (HintScreen.gameObject.activeInHierarchy)
			{
				CloseAllWindows();
			}
			else if (CanOpenNotebook())
			{
				CloseAllWindows();
				OpenHints();
			}
		}

		void ToggleObjectives()
		{
			if (LRInput.HasController() && _notebookScreen.gameObject.activeInHierarchy)
			{
				return;
			}
			if (ObjectivesScreen.gameObject.activeInHierarchy)
			{
				CloseAllWindows();
			}
			else if (CanOpenNotebook())
			{
				CloseAllWindows();
				OpenObjectives();
			}
		}

		void ToggleInventory()
		{
			//Toggle inventory
			if (InventoryWindow.gameObject.activeInHierarchy)
			{
				// Closing the inventory here deactivates only that window; CloseAllWindows, with
				// its DropItem call, runs only on the opening path.
				InventoryWindow.gameObject.SetActive(false);
			}
			else if (CanOpenInventory())
			{
				CloseAllWindows();
				InventoryWindow.gameObject.SetActive(true);
			}
		}

		void HandleEscapeInput()
		{
			//If the notebook screen is the note screen, just close the note screen.
			//If any other window is open, go back and close everything.
			//The current hierarchy is Puzzle -> Windows (including pause) -> Notes
			if (ReadNoteScreen.gameObject.activeInHierarchy && _notesWindow.gameObject.activeInHierarchy)
			{
				// Only the note is hidden, leaving the notes list open behind it.
				ReadNoteScreen.gameObject.SetActive(false);
				_hasEscapedWindow = true;
			}
			else if (InventoryWindow.gameObject.activeInHierarchy || _notebookWindow.gameObject.activeInHierarchy || ReadNoteScreen.gameObject.activeInHierarchy || EnterLockCodeWindow.gameObject.activeInHierarchy || EnterLockCodeGardenWindow.gameObject.activeInHierarchy)
			{
				CloseAllWindows();
				_hasEscapedWindow = true;
			}
			else if (InPuzzleMode())
			{
				// Nothing is closed in a puzzle state, but the flag still stops this Cancel press
				// from opening the in-game menu.
				_hasEscapedWindow = true;
			}
		}

		/// <summary>
		/// Reads PlayerCamera.Instance, so a player camera must exist. Twelve movement states count
		/// as puzzle mode.
		/// </summary>
		public static bool InPuzzleMode()
		{
			Characters.Player.MovementState.PlayerMovementState.MovementState type = PlayerCamera.Instance.CurrentMovementState;
			return type == Characters.Player.MovementState.PlayerMovementState.MovementState.EndStone
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.Investigate
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.LockerDial
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.MusicBox
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.PlaceCog
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.PlacePipe
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.PuzzleBox
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.PuzzleDial
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.RotatingBox
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.Safe
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.Shoot
				|| type == Characters.Player.MovementState.PlayerMovementState.MovementState.SpiritBox;
		}

		#region windows util
		bool CanOpenNotebook()
		{
			// A note being read blocks the notebook unless the notes list is active too.
			return (!ReadNoteScreen.gameObject.activeInHierarchy || NoteScreen.gameObject.activeInHierarchy)
				   && !DialogOptionsWindow.gameObject.activeInHierarchy
				   && !InGameMenu.gameObject.activeInHierarchy
				   && !EnterLockCodeWindow.gameObject.activeInHierarchy
				   && !EnterLockCodeGardenWindow.gameObject.activeInHierarchy
				   && !PlayerCamera.Instance.DisableNotebook;
		}

		/// <summary>
		/// Stricter than CanOpenNotebook: any note being read blocks it, and with a controller so
		/// does puzzle mode.
		/// </summary>
		bool CanOpenInventory()
		{
			return !ReadNoteScreen.gameObject.activeInHierarchy
				   && !DialogOptionsWindow.gameObject.activeInHierarchy
				   && !InGameMenu.gameObject.activeInHierarchy
				   && !EnterLockCodeWindow.gameObject.activeInHierarchy
				   && !EnterLockCodeGardenWindow.gameObject.activeInHierarchy
				   && !PlayerCamera.Instance.DisableNotebook
					&& (!LRInput.HasController() || !InPuzzleMode());
		}

		/// <summary>
		/// With addNote false, NoteScreen.AddNote is skipped and false is passed on. Otherwise
		/// AddNote's result becomes ReadNote's second argument.
		/// </summary>
		public void ShowNote(NoteData note, string eventOnClose="", bool addNote=true, bool saveOnClose=false)
		{
			if (ReadNoteScreen != null)
			{
				var newNote = addNote ? NoteScreen.AddNote(note) : false;
				ReadNoteScreen.ReadNote(note, newNote, eventOnClose, saveOnClose);
			}
		}

		public void ShowDialogOptions()
		{
			if (DialogOptionsWindow)
			{
				DialogOptionsWindow.gameObject.SetActive(true);
			}
		}

		public void ShowEnterLockCode(GameObject sender, NewGateLock.CodeLock codeLockType)
		{
			// Only CampfireCodeLock uses the first window; every other lock type opens the garden
			// window. In both cases the sender is stored as that screen's GateLock after
			// activation.
			if (codeLockType == NewGateLock.CodeLock.CampfireCodeLock)
			{
				EnterLockCodeWindow.gameObject.SetActive(true);
				_enterLockCodeScreen.GateLock = sender;
			}
			else
			{
				EnterLockCodeGardenWindow.gameObject.SetActive(true);
				_enterLockCodeGardenScreen.GateLock = sender;
			}
		}

		/// <summary>
		/// Each Open method activates the notebook and exactly one of its three pages, then has
		/// NotebookScreen refresh that page's buttons.
		/// </summary>
		void OpenNotes()
		{
			_notebookWindow.gameObject.SetActive(true);
			_notesWindow.gameObject.SetActive(true);
			HintScreen.gameObject.SetActive(false);
			ObjectivesScreen.gameObject.SetActive(false);
			_notebookScreen.UpdateNotesButtons();
		}

		void OpenHints()
		{
			_notebookWindow.gameObject.SetActive(true);
			_notesWindow.gameObject.SetActive(false);
			HintScreen.gameObject.SetActive(true);
			ObjectivesScreen.gameObject.SetActive(false);
			_notebookScreen.UpdateHintsButtons();
		}

		void OpenObjectives()
		{
			_notebookWindow.gameObject.SetActive(true);
			_notesWindow.gameObject.SetActive(false);
			HintScreen.gameObject.SetActive(false);
			ObjectivesScreen.gameObject.SetActive(true);
			_notebookScreen.UpdateObjectivesButtons();
		}

		/// <summary>
		/// Leaves the in-game menu and dialog options alone, and ends by calling DropItem on the
		/// inventory screen.
		/// </summary>
		public void CloseAllWindows()
		{
			ReadNoteScreen.gameObject.SetActive(false);
			InventoryWindow.gameObject.SetActive(false);
			EnterLockCodeWindow.gameObject.SetActive(false);
			EnterLockCodeGardenWindow.gameObject.SetActive(false);
			_notesWindow.gameObject.SetActive(false);
			_notebookWindow.gameObject.SetActive(false);
			HintScreen.gameObject.SetActive(false);
			ObjectivesScreen.gameObject.SetActive(false);
			_inventory.DropItem();
		}
		#endregion

		#region Externally Facing Methods

		public void PlayClickSound()
		{
			AudioManager.QueueEvent(OnClickSoundEvent);
		}
		/// <summary>
		/// Because everything is closed first, each toggle takes its opening branch whenever the
		/// matching open check allows it.
		/// </summary>
		public void EnterGUIScreen(GUIScreenType screen)
		{
			CloseAllWindows();
			switch (screen)
			{
				case GUIScreenType.Inventory:
					ToggleInventory();
					break;
				case GUIScreenType.Notes:
					ToggleNotes();
					break;
				case GUIScreenType.Hints:
					ToggleHints();
					break;
			}
		}

		public void EnterInventoryScreen()
		{
			EnterGUIScreen(GUIScreenType.Inventory);
		}

		public void EnterNotesScreen()
		{
			EnterGUIScreen(GUIScreenType.Notes);
		}

		public void EnterHintsScreen()
		{
			EnterGUIScreen(GUIScreenType.Hints);
		}

		/// <summary>
		/// Calls the static clear and reset methods before loading the mainMenu scene by name, then
		/// shows and unlocks the cursor.
		/// </summary>
		public void QuitGame()
		{
			ToggableGameObject.Clear();
			Assets.Scripts.Sound.MusicManager.ClearZones();
			AudioManager.ResetSounds();
			SceneManager.LoadScene("mainMenu");
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
		}
		#endregion
	}
}
