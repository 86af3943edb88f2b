/*
 * Lets the player open a conversation screen by using this object with empty hands. Start finds
 * the screen through the GUIWindowHandler on the root UI object, and each use shows the screen and
 * runs the event named in TypeyConversationEvent through the Manuscriptor.
 */
using UnityEngine;
using UI;
using Characters.Player;
using Director.Inventory;

namespace Game.Courtyard
{
    public class TypeyInteraction : MonoBehaviour, IInteractable
    {
        public string TypeyConversationEvent;
        private TypeyConversationScreen _typeyConversationScreen;

        private void Start()
        {
            // The leading slash makes Find match only a root object named UI; if that object or
            // its handler is absent, the screen field stays null.
            GameObject ui = GameObject.Find("/UI");
            if (ui != null)
            {
                GUIWindowHandler handler = ui.GetComponent<GUIWindowHandler>();
                if (handler)
                {
                    _typeyConversationScreen = handler.TypeyConversationScreen;
                }
            }
        }
        
        public bool CanInteract(ItemData item)
        {
            return item == null;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                _typeyConversationScreen.gameObject.SetActive(true);
                Director.Manuscriptor.RunEvent(TypeyConversationEvent);
            }
            // Reports success exactly when the hands were empty.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return Characters.Player.PlayerCrosshair.InteractSymbol.Hand;
        }
    }
}
