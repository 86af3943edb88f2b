/*
 * A totem that, when investigated with empty hands, takes its note from the shared checker on
 * first use, caches it and shows it.
 */
using Characters.Player;
using static Characters.Player.PlayerCamera;
using static Characters.Player.PlayerCrosshair;
using Director.Inventory;
using Director.Journal;
using UI;
using UnityEngine;

namespace Game.Maze
{
    public class MazeLoreTotem : MonoBehaviour, IInteractable
    {
        public MazeLoreTotemChecker MazeLoreTotemChecker;

        NoteData _totemNoteData;

        void Start()
        {

        }

        public bool CanInteract(ItemData item)
        {
            return false;
        }

        public bool CanInvestigate(ItemData item)
        {
            return item == null;
        }

        public bool UseItem(PlayerInteractData playerInteractData, ItemData pickedUpItem, CrosshairType icon)
        {
            if (CanInvestigate(pickedUpItem))
            {
                // Fetched once, so which note a totem gets depends on the order totems are first
                // investigated. A null result is cached as null and is fetched again next time.
                if (_totemNoteData == null)
                    _totemNoteData = MazeLoreTotemChecker.GetLoreTotemNote();

                var ui = GameObject.Find("/UI");
                if (ui != null)
                {
                    var gui = ui.GetComponent<GUIWindowHandler>();
                    if (gui)
                    {
                        // No close event; the note is added to the notebook and no save is made.
                        gui.ShowNote(_totemNoteData, string.Empty, true, false);
                    }
                }
            }
            // Returns false even after the note is shown.
            return false;
        }

        public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return InteractSymbol.Hand;
        }
    }
}
