/*
 * Manuscript action node that puts its Item into the inventory on the Director object when the
 * manuscript enters it.
 */
using Director.Inventory;
using UnityEngine;

namespace Director.Manuscript.Actions
{
    public class AddItemNode : ManuscriptAction
    {
        public ItemData Item;

        public override Vector2 NodeDrawSize
        {
            get
            {
                // Base size plus (-11, 10): ten units taller and eleven narrower.
                return base.NodeDrawSize + Vector2.up * 10 + Vector2.left * 11;
            }
        }

        public override string Identifier
        {
            get { return "Player/Add Item"; }
        }

        /// <summary>
        /// Base behaviour runs first, then the inventory is looked up by path on each entry.
        /// </summary>
        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);
            var inv = GameObject.Find("/Director").GetComponent<Inventory.Inventory>();
            inv.PickupItem(Item);
        }
    }
}
