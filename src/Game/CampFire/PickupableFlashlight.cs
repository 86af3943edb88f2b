/*
 * A flashlight lying in the world. Taken empty-handed, it turns the player's flashlight on through
 * FlashLight and hides ParentObject, so the world copy disappears.
 */
using Characters.Player;
using Director.Inventory;
using UnityEngine;

namespace Game.CampFire
{
	public class PickupableFlashlight : MonoBehaviour, IInteractable
	{
		public GameObject ParentObject;
		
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
			if (pickedUpItem == null)
			{
				FlashLight.SetFlashLightEnabled(true, true);
				ParentObject.SetActive(false);
				return true;
			}

			return false;
		}
		
		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}
	}
}
