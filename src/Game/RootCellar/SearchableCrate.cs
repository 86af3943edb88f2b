/*
 * Gives the player an item the first time the crate is searched empty-handed. The first use runs
 * OnUseEvent and, when FindItem is set, adds that item to the Inventory on the root Director
 * object. Later uses only run OnSearchAgainEvent.
 */
using Characters.Player;
using Director;
using UnityEngine;
using ItemData = Director.Inventory.ItemData;

namespace Game.RootCellar
{
    public class SearchableCrate : MonoBehaviour, IInteractable
    {
        public bool IsInteractable;
        public string OnUseEvent;
        public string OnSearchAgainEvent;
        public ItemData FindItem;

        private bool _hasSearched;

        public bool CanInteract(ItemData item)
        {
            // Only offered empty-handed, and only while the IsInteractable switch is on.
            return item == null && IsInteractable;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem == null)
            {
                if (!_hasSearched)
                {
                    Manuscriptor.RunEvent(OnUseEvent);
                    if (FindItem != null)
                    {
                        Director.Inventory.Inventory inventory = GameObject.Find("/Director").GetComponent<Director.Inventory.Inventory>();
                        inventory.PickupItem(FindItem);
                    }
                    // Set after the first search even when FindItem is null, so the item is given
                    // at most once.
                    _hasSearched = true;
                }
                else
                {
                    Manuscriptor.RunEvent(OnSearchAgainEvent);
                }
                return true;
            }

            // A held item is refused.
            return false;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
    }
}
