/*
 * Works as an interaction point that toggles the light of the assigned PickupableCandle, and shows
 * the Light crosshair symbol.
 */
using Characters.Player;
using Director.Inventory;
using Game;
using UnityEngine;

namespace MireVia
{
    public class LightableCandleArea : MonoBehaviour, IInteractable
    {
        public PickupableCandle PickupableCandle;

        private void Start()
        {
        }
      

        public bool CanInteract(ItemData item)
        {
            // Requires an empty hand and a candle that currently allows its light to change.
            return item == null && PickupableCandle.CanChangeLight();
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            // Checks the crosshair type instead of the held item, and asks the candle again before
            // switching.
            if (icon == PlayerCrosshair.CrosshairType.Interact && PickupableCandle.CanChangeLight())
            {
                PickupableCandle.SwitchLight();
                return true;
            } 

            return false;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Light;
        }
    }
}
