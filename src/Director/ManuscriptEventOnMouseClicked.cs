/*
 * Clickable object that fires a named manuscript event when used with an empty hand. With
 * TriggerOnce set, it stops offering interaction after the first fire.
 */
namespace Director
{
	using Inventory;
	using Game;

	using Characters.Player;
	using static Characters.Player.PlayerCamera;
	using JetBrains.Annotations;
	using UnityEngine;

	public class ManuscriptEventOnMouseClicked:MonoBehaviour, IInteractable
	{
		public string TriggerEvent;
		public bool TriggerOnce = false;
		private bool _triggered;

		public bool CanInteract(ItemData item)
		{
			// Requires an empty hand, and blocks further interaction once TriggerOnce has been
			// used.
			return item == null && !(TriggerOnce && _triggered);
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			// An empty TriggerEvent, or a held item, fires nothing and reports no use.
			if (TriggerEvent.Length > 0 && pickedUpItem == null)
			{
				Manuscriptor.RunEvent(TriggerEvent);
				_triggered = true;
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
