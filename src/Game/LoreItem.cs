/*
 * A collectible note. OnEnable caches the UI window handler and destroys the object if its note
 * was already found. Using it with empty hands shows the note and disables the object.
 */
using Util;
using Director;
using UnityEngine;
using UI;
using Characters.Player;
using static Characters.Player.PlayerCrosshair;
using Director.Inventory;
using static Characters.Player.PlayerCamera;
using Director.Journal;

namespace Game
{
    public class LoreItem : MonoBehaviour, IInteractable
    {
        public NoteData Note;
        public string EventOnOpen;
        public string EventOnClose;
        public bool AddToNotebook = true;
        public bool SaveOnClose;

        private GUIWindowHandler _windowHandler;

        public void OnEnable()
        {
            var ui = GameObject.Find("/UI");
            if (ui != null)
            {
                _windowHandler = ui.GetComponent<GUIWindowHandler>();
            }
            // Runs on every enable, so a disabled item that is enabled again repeats this check.
            if (_windowHandler != null && _windowHandler.NoteScreen.HasFoundNote(Note))
            {
                gameObject.DestroyGameObjectAndLodGroup();
            }
        }

        /// <summary>
        /// Unlike LoreFixedItem, this note is taken through interact, not investigate.
        /// </summary>
        public bool CanInteract(ItemData item)
        {
            return item == null;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerInteractData playerInteractData, ItemData pickedUpItem,
            CrosshairType icon)
        {
            if (pickedUpItem != null)
            {
                return false;
            }

            if (Note == null)
            {
                Debug.LogWarning("Note object not set in: " + gameObject.name);
                return false;
            }

            if (EventOnOpen.Length > 0)
            {
                Manuscriptor.RunEvent(EventOnOpen);
            }

            // Without a handler the note is not shown, yet the object is still disabled and the
            // use returns true.
            if (_windowHandler != null)
            {
                _windowHandler.ShowNote(Note, EventOnClose, AddToNotebook, SaveOnClose);
            }
            gameObject.DisableGameObjectAndLodGroup();

            return true;
        }

        public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return InteractSymbol.Hand;
        }
    }
}
