/*
 * Interactable that lights the SpiritLantern once the player has picked it up and it is still
 * unlit.
 */
namespace Game.TheEnd
{
  using static Characters.Player.PlayerCrosshair;
  using Director.Inventory;
  using UnityEngine;

  public class RevealSpirit : MonoBehaviour, IInteractable
  {
    public SpiritLantern SpiritLantern;
    
    private void Start()
    {
      
    }
    
    public bool CanInteract(ItemData item)
    {
      // The held item is ignored; only the lantern's picked-up and lit states decide.
      return this.SpiritLantern.IsPickuped && this.SpiritLantern.IsLit == false;
    }
    
    public bool CanInvestigate(ItemData item)
    {
      return false;
    }

    public bool UseItem(Characters.Player.PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, CrosshairType icon)
    {
      // The picked-up check is repeated, so a direct call to UseItem cannot light a lantern that
      // is not yet held.
      if (this.SpiritLantern.IsPickuped)
      {
        this.SpiritLantern.TurnOnLantern();
      }

      return true;
    }

    public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
    {
      return InteractSymbol.Hand;
    }
  }
}
