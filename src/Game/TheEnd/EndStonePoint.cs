/*
 * One touchable point of an EndStone. A touch reports to the owning stone and marks the point
 * active. Every frame, the child particle's scale eases toward 0.8 when active, or otherwise
 * toward a resting size that the stone updates through SetScale.
 */
namespace Game.TheEnd
{
  using static Characters.Player.PlayerCrosshair;
  using Director.Inventory;
  using UnityEngine;

  #region EndStonePoint

  public class EndStonePoint : MonoBehaviour, IInteractable
  {
    public EndStone EndStone { get; set; }

    private ParticleSystem _activatedParticle;
    private Vector3 _deactiveScale;

    private bool _isActivated;

    private const float ScaleChangeSpeed = 2f;
    private const float MinScale = 0.01f;
    private const float MaxScale = 0.8f;
    private const float DeactiveScale = 0.4f;

    public void SetStartScale(bool isHidden)
    {
      // The resting size is 0.01 for stones that start hidden and 0.4 otherwise; this also fetches
      // the particle, so Update does nothing until this runs.
      this._deactiveScale = isHidden ? new Vector3(MinScale, MinScale, MinScale) : new Vector3(DeactiveScale, DeactiveScale, DeactiveScale);
      this._activatedParticle = this.GetComponentInChildren<ParticleSystem>();
      this._activatedParticle.gameObject.transform.localScale = this._deactiveScale;
    }

    #region Interactable
    public bool CanInteract(ItemData item)
    {
      // Blocks a second touch of the same point, and any touch while the stone's particle is still
      // moving.
      return item == null && !_isActivated && !this.EndStone.IsChanging;
    }

    public bool CanInvestigate(ItemData item)
    {
      return false;
    }

    public bool UseItem(Characters.Player.PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, CrosshairType icon)
    {
      EndStone.PointActivated(this);
      _isActivated = true;

      return true;
    }

    public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
    {
      return InteractSymbol.Hand;
    }
    #endregion

    public void ResetPuzzle()
    {
      // Only the flag clears; Update then shrinks the particle back to its resting size.
      _isActivated = false;
    }

    public void SetScale(float newScale)
    {
      var clampScale = Mathf.Clamp(newScale, MinScale, 1f);
      this._deactiveScale = new Vector3(clampScale, clampScale, clampScale);
    }

    private void Update()
    {
      if (this._activatedParticle != null)
      {
        float targetScale = _isActivated ? MaxScale : this._deactiveScale.x;

        // At 2 units per second, growing from 0.4 to 0.8 takes 0.2 seconds.
        var scaleStep = Mathf.MoveTowards(this._activatedParticle.gameObject.transform.localScale.x, targetScale, Time.deltaTime * ScaleChangeSpeed);

        this._activatedParticle.gameObject.transform.localScale = new Vector3(scaleStep, scaleStep, scaleStep);
      }
    }
  }

  #endregion
}
