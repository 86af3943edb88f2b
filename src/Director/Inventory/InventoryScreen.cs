using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Game;
using Sound;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Sound.SoundTrigger;

namespace Director.Inventory
{
    public class InventoryScreen : MonoBehaviour
    {
        public Director.Inventory.Inventory Inventory;
        public PlayerCrosshair PlayerCrosshair;
        public GameObject ItemParent;
        public Text DescriptionText;

        private List<Button> _itemButtons;
        private InventoryScreen _inventoryScreen;

        private const string _openSoundEvent = "InventoryOpen";

        /// <summary>
        /// Initilize the item buttons
        /// </summary>
        private void OnEnable()
        {
            // Buttons are found only once, and each child button needs an InventoryScreenItem.
            DescriptionText.text = string.Empty;
            if (_itemButtons == null || _itemButtons.Count == 0)
            {
                _itemButtons = ItemParent.GetComponentsInChildren<Button>().ToList();
                foreach (Button button in _itemButtons)
                {
                    button.GetComponent<InventoryScreenItem>().InventoryScreen = this;
                }
            }

            if (_inventoryScreen == null)
            {
                // Finds the screen through the UI window handler, so ItemClicked hides the window
                // that is actually registered.
                _inventoryScreen = GameObject.Find("UI/").GetComponent<GUIWindowHandler>().InventoryWindow.GetComponent<InventoryScreen>();
            }
            RefreshInventory();
            AudioManager.QueueEvent(new SoundCommand() {Action = AudioManager.SoundEffectAction.Play, EventName = _openSoundEvent}, null);
        }

        /// <summary>
        /// Refreshes the inventory, will show items in the order they where found
        /// </summary>
        private void RefreshInventory()
        {
            // Reopening the screen always drops any item held in the crosshair.
            DropItem();
            foreach (Button button in _itemButtons)
            {
                button.gameObject.SetActive(false);
            }
            // There must be at least as many buttons as picked-up items, or indexing goes past the
            // end.
            for (int i = 0; i < Inventory.PickedUpItems.Count; i++)
            {
                _itemButtons[i].gameObject.SetActive(true);
                _itemButtons[i].GetComponent<Image>().sprite = Inventory.PickedUpItems[i].InventorySprite;
                _itemButtons[i].onClick.RemoveAllListeners();
                // The index is copied for the closure so each button keeps its own value rather
                // than the last loop value.
                int index = i;
                _itemButtons[i].onClick.AddListener(() => { ItemClicked(Inventory.PickedUpItems[index]); });
            }
        }

        /// <summary>
        /// An item button has been clicked, the player can now pickup an item from the world
        /// </summary>
        /// <param name="item"> item that was clicked</param>
        public void ItemClicked(ItemData item)
        {
            // One item can be held at a time, and a second click does nothing until the first item
            // is dropped.
            if (PlayerCrosshair.PickedUpItem == null)
            {
                PlayerCrosshair.PickedUpItem = item;
                PlayerCamera.Instance.HasItem = true;
                _inventoryScreen.gameObject.SetActive(false);
            }
        }

        /// <summary>
        ///  The player has dropped the item or used it
        /// </summary>
        public void DropItem()
        {
            PlayerCrosshair.PickedUpItem = null;
            PlayerCamera.Instance.HasItem = false;
        }

        /// <summary>
        /// An item button was hovered
        /// </summary>
        /// <param name="button">witch button </param>
        /// <param name="isHovering">true = is now hovering the button, false = left the button</param>
        public void OnHoverButton(Button button, bool isHovering)
        {
            if (isHovering)
            {
                // The button index equals the item index because RefreshInventory fills the
                // buttons in list order.
                int index = _itemButtons.FindIndex(b => button == b);

                DescriptionText.text = Inventory.PickedUpItems[index].DescriptiveName.Text;
            }
            else
            {
                DescriptionText.text = string.Empty;
            }
        }

        /// <summary>
        /// Checks if the player has pressed back (escape key) while the inventory is open
        /// </summary>
        private void Update()
        {
            if (LRInput.GetButtonDown("Back"))
            {
                DropItem();
            }
        }
    }
}
