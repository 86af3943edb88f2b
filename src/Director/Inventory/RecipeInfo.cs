/*
 * Serializable pair of the two items that make up one recipe.
 */
using System;

namespace Director.Inventory
{
    [Serializable]
    public struct RecipeInfo
    {
        public ItemData Item1;
        public ItemData Item2;
    }
}
