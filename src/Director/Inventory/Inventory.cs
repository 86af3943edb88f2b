using System.Collections.Generic;
using System.Linq;
using System.Text;
using Director.Story;
using SaveGame;
using Sound;
using UI;
using UnityEngine;

namespace Director.Inventory
{
    /// <summary>
    /// Items are referenced by asset name so the saves hold only names, which are resolved against
    /// the Resources/Items assets on load.
    /// </summary>
    public class Inventory : MonoBehaviour, ISaveble
    {
        public SoundEvent OnNewItemSound;
        public StoryLine TextOnPickup;
        public Vector2 TextOnPickupOffset;
        public float TextOnPickupTime = 7f;

        public List<ItemData> PickedUpItems { get; private set; }

        public ItemData[] AllItems { get; private set; }

        private void Start()
        {
            InitilizeItems();
        }

        /// <summary>
        /// Gets all items and an empty list for the items the player has
        /// </summary>
        private void InitilizeItems()
        {
            // Lazy and idempotent, because Load can run before Start.
            if (AllItems == null)
            {
                AllItems = Resources.LoadAll<ItemData>("Items");
            }
            if (PickedUpItems == null)
            {
                PickedUpItems = new List<ItemData>();
            }
        }

        /// <summary>
        /// Use on item from inventory, if its not reusable it will be removed
        /// </summary>
        /// <param name="item">item to use</param>
        public void UseItem(ItemData item)
        {
            if (!item.Reusable)
            {
                PickedUpItems.Remove(item);
            }
        }

        /// <summary>
        /// Add an item to the player's inventory
        /// </summary>
        /// <param name="item">item to pickup</param>
        public void PickupItem(ItemData item)
        {
            // Duplicates are allowed, and the list order is the pickup order that the inventory
            // screen shows.
            PickedUpItems.Add(item);
            AudioManager.QueueEvent(OnNewItemSound);
            ScreenText.ShowText(TextOnPickup.Text + "[" + Game.LRInput.GetAssignButtonTo("Inventory") + "]", TextOnPickupOffset, TextOnPickupTime, TextAnchor.MiddleCenter, "Inventory");
        }

        /// <summary>
        /// Removes an item from the inventory
        /// </summary>
        /// <param name="item">item to remove</param>
        public void RemoveItem(ItemData item)
        {
            PickedUpItems.Remove(item);
        }


        /// <inheritdoc />
        public void Save(SaveData saveData)
        {
            StringBuilder itemList = new StringBuilder(1024);

            foreach (ItemData itemData in PickedUpItems)
            {
                // Every name is followed by ';', so two items save as "A;B;", which splits into
                // three parts, the last one empty.
                itemList.AppendFormat("{0};", itemData.name);
            }

            saveData.Put("Inventory_InventoryItems", itemList.ToString());
        }

        /// <inheritdoc />
        public void Load(SaveData saveData)
        {
            InitilizeItems();

            string[] itemList = saveData.GetString("Inventory_InventoryItems", string.Empty).Split(';');
            // A string with no ';' contains no item, so one part means nothing was saved.
            if (itemList.Length > 1)
            {
                foreach (string itemName in itemList)
                {
                    if (itemName.Length == 0)
                    {
                        continue;
                    }
                    // Names with no matching asset are skipped silently; Load appends to the
                    // existing list and does not clear it.
                    ItemData item = AllItems.FirstOrDefault(p => p != null && p.name == itemName);
                    if (item)
                    {
                        PickedUpItems.Add(item);
                    }
                }
            }
        }
    }
}
