/*
 * Interactable spirit that flies its Parent to where the final cloud was when touched and shows a
 * particle. Halfway through InterruptParticleTime it tells RolfCloudFinal to stop the cloud, then
 * hides the particle and flies back to where it started. _isInterrupting covers the whole trip, so
 * CanInteract refuses a new one until the return is complete.
 */
namespace Game.TheEnd
{
  using System.Collections.Generic;
  using static Characters.Player.PlayerCrosshair;
  using Director.Inventory;
  using UnityEngine;

  public class GuidingSpiritInterrupter : MonoBehaviour, IInteractable
  {
    public GameObject Parent;

    public RolfCloudFinal RolfCloud;

    public float MoveSpeed = 1f;

    public GameObject InterruptParticle;

    public float InterruptParticleTime;
    
    private bool _isInterrupting;

    // Use this for initialization
    private void Start()
    {
      this.InterruptParticle.SetActive(false);
    }

    public bool CanInteract(ItemData item)
    {
      // Requires an empty hand, no trip already running, and a cloud currently spawned.
      return item == null && !this._isInterrupting && this.RolfCloud.HasSpawnedCloud;
    }
    
    public bool CanInvestigate(ItemData item)
    {
      return false;
    }

    public bool UseItem(Characters.Player.PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, CrosshairType icon)
    {
      this.Interrupt();

      return true;
    }

    public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
    {
      return InteractSymbol.Hand;
    }

    public void Interrupt()
    {
      this._isInterrupting = true;

      StartCoroutine(InterruptRolf());
    }
    
    private IEnumerator<YieldInstruction> InterruptRolf()
    {
      // The cloud's position is captured once, so the spirit flies to where the cloud was when the
      // trip began, even if it moves.
      var target = this.RolfCloud.RolfCloud.transform.position;
      var previousPosition = this.Parent.transform.position;
      while (target != this.Parent.transform.position)
      {
        this.Parent.transform.position = Vector3.MoveTowards(this.Parent.transform.position, target, Time.deltaTime * this.MoveSpeed);
        
        yield return null;
      }

      // Snaps exactly onto the target, since the loop ends on Unity's approximate Vector3
      // equality.
      this.Parent.transform.position = target;

      this.InterruptParticle.SetActive(true);
      yield return new WaitForSeconds(this.InterruptParticleTime * 0.5f);

      // This deactivates the cloud and restarts the spawn timer in RolfCloudFinal.
      this.RolfCloud.StopMoving();
      yield return new WaitForSeconds(this.InterruptParticleTime * 0.5f);
      
      this.InterruptParticle.SetActive(false);

      target = previousPosition;
      while (target != this.Parent.transform.position)
      {
        this.Parent.transform.position = Vector3.MoveTowards(this.Parent.transform.position, target, Time.deltaTime * this.MoveSpeed);

        yield return null;
      }

      this._isInterrupting = false;
    }
  }
}
