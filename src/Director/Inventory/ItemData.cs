using Director.Story;
using UnityEngine;

namespace Director.Inventory
{
    /// <summary>
    /// Data class for an single item, contains descriptive information
    /// </summary>
    public class ItemData : ScriptableObject
    {
        /// <summary>
        /// descriptive name of the item
        /// </summary>
        public StoryLine DescriptiveName;

        /// <summary>
        /// wether or not the item is re-usable
        /// </summary>
        public bool Reusable;
        /// <summary>
        /// 2d sprite shown in the inventory and used when using the item
        /// </summary>
        public Sprite InventorySprite;
        /// <summary>
        /// Tags made for logic and puzzles.
        /// </summary>
        public string[] Tags;

        /// <summary>
        /// Recipes is already serialized as a public field, so the attribute changes nothing.
        /// </summary>
        [SerializeField]
        public RecipeInfo[] Recipes;
    }
}
