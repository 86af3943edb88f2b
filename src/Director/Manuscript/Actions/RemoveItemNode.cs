/*
 * On entry, removes Item from the Inventory component on the top-level Director object.
 */
using UnityEngine;
using Director.Inventory;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    public class RemoveItemNode : ManuscriptAction
    {
        public ItemData Item;

        public override Vector2 NodeDrawSize
        {
	        // Base size plus 10 taller and 11 narrower.
	        get { return base.NodeDrawSize + Vector2.up * 10 + Vector2.left * 11; }
        }

        public override string Identifier
        {
            get { return "Player/Remove Item"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

	        // Inventory.Inventory names the Inventory type inside the Director.Inventory
	        // namespace, which has the same name as the type.
	        Inventory.Inventory inventory = GameObject.Find("/Director").GetComponent<Inventory.Inventory>();
            inventory.RemoveItem(Item);
        }
    }
}
