using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Director.Inventory
{
    /// <summary>
    /// Attached to item buttons for mouse detection while controller selects them.
    /// </summary>
    public class InventoryScreenItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
    {
        /// <summary>
        /// Executed when the pointer enters the object.
        /// </summary>
        /// <param name="eventData">Pointer event data</param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            InventoryScreen.OnHoverButton(GetComponent<Button>(), true);
        }

        /// <summary>
        /// Executed when the pointer exits the object.
        /// </summary>
        /// <param name="eventData">Pointer event data</param>
        public void OnPointerExit(PointerEventData eventData)
        {
            InventoryScreen.OnHoverButton(GetComponent<Button>(), false);
        }

        /// <summary>
        /// Executed when the object is selected through the event system (such as controller)
        /// </summary>
        /// <param name="eventData">Event system event data</param>
        public void OnSelect(BaseEventData eventData)
        {
            // Selection shows the description only with a controller, since mouse users get it
            // from the pointer events.
            if (Game.LRInput.HasController())
            {
                InventoryScreen.OnHoverButton(GetComponent<Button>(), true);
            }
        }

        /// <summary>
        /// The InventoryScreen on this object
        /// </summary>
        public InventoryScreen InventoryScreen { get; set; }
    }
}
