/*
 * Opens a note in the UI window handler when investigated with empty hands, and leaves the object
 * in place.
 */
using UnityEngine;
using UI;
using Characters.Player;
using static Characters.Player.PlayerCrosshair;
using Director;
using Director.Inventory;
using Director.Journal;
using static Characters.Player.PlayerCamera;

namespace Game
{
    public class LoreFixedItem : MonoBehaviour, IInteractable
    {
        public NoteData Note;
        public string EventOnOpen;
        public string EventOnClose;
        public bool AddToNotebook = true;
        public bool SaveOnClose;

        /// <summary>
        /// Only the investigate path is offered.
        /// </summary>
        public bool CanInteract(ItemData item)
        {
            return false;
        }

        public bool CanInvestigate(ItemData item)
        {
            return item == null;
        }

        public bool UseItem(PlayerInteractData playerInteractData, ItemData pickedUpItem,
            CrosshairType icon)
        {
            // Returns false while the player holds an item.
            if (pickedUpItem != null)
            {
                return false;
            }

            if (Note == null)
            {
                Debug.LogWarning("Note object not set in: " + gameObject.name);
                return false;
            }

            // An empty EventOnOpen runs no event.
            if (EventOnOpen.Length > 0)
            {
                Manuscriptor.RunEvent(EventOnOpen);
            }

            // Looks up the root UI object on every use. If it is missing or lacks a
            // GUIWindowHandler, no note shows but the use still returns true.
            var ui = GameObject.Find("/UI");
            if (ui != null)
            {
                var gui = ui.GetComponent<GUIWindowHandler>();
                if (gui)
                {
                    gui.ShowNote(Note, EventOnClose, AddToNotebook, SaveOnClose);
                }
            }

            return true;
        }

        public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return InteractSymbol.Hand;
        }
    }
}
