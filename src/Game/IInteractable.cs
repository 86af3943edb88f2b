using Characters.Player;
using Director.Inventory;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Something the player can point at and use. PlayerCamera asks CanInvestigate/CanInteract for
    /// the held item and only then calls UseItem; a true result consumes the held item.
    /// </summary>
    public interface IInteractable
    {
        bool CanInteract(ItemData item = null);
        bool CanInvestigate(ItemData item);
        bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon);
        PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition);
    }
}
