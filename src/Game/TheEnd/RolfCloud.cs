/*
 * Moves a cloud between three behaviours: its looping Animation near a start point, chasing the
 * player camera after the player leaves the SafeSphere, and returning to AnimationStartPosition
 * after the player re-enters. Far chases and every return go underground, sinking the first child
 * by UndergroundDownAmount and moving the parent at UndergroundMoveSpeed, then rising once close.
 * RemoveRolf overrides both and sinks the cloud endlessly. SafeSphere must call SetStart first,
 * since it fetches the Animation.
 */
namespace Game.TheEnd
{
  using System.Collections.Generic;
  using Characters.Player;
  using UnityEngine;

  public class RolfCloud : MonoBehaviour
  {
    public float MoveSpeed = 3f;

    public float UndergroundMoveSpeed = 5f;

    public float UndergroundDownAmount = 2f;

    public float MinDistanceToPlayer = 4f;

    public float UndergroundDistanceToPlayer = 7f;

    public Vector3 AnimationStartPosition;

    public GameObject Spirit;

    private bool _isRemoving;

    private bool _walkUnderground;

    private bool _walkUp;
    private bool _follow;

    private bool _getBackToAnimation;

    private Animation _animation;

    /// <summary>
    /// Clears every mode flag and hides Spirit; the OnEnable coroutine shows Spirit one second
    /// after each enable.
    /// </summary>
    public void SetStart(SafeSphere safeSphere)
    {
      this._animation = this.GetComponent<Animation>();
      this._follow = false;
      this._isRemoving = false;
      this._walkUp = false;
      this._walkUnderground = false;
      this._getBackToAnimation = false;

      this._animation.Play();
      this.Spirit.SetActive(false);
    }

    private void OnEnable()
    {
      StartCoroutine(WaitToEnable());
    }

    private void Update()
    {
      // Removal takes precedence over following, and following takes precedence over returning.
      if (!this._isRemoving && this._follow)
      {
        this.UpdateFollowPlayer();
      }
      else if (this._isRemoving)
      {
        // The target is one unit below, so this moves down at MoveSpeed units per second and never
        // stops on its own.
        this.transform.position = Vector3.MoveTowards(this.transform.position, this.transform.position + Vector3.down, Time.deltaTime * MoveSpeed);
      }
      else if (this._getBackToAnimation)
      {
        this.UpdateAnimationReset();
      }
    }

    private void UpdateAnimationReset()
    {
      // Measured before this frame's move, from the local position to AnimationStartPosition.
      var distance = Vector3.Distance(this.transform.localPosition, this.AnimationStartPosition);

      if (this._walkUnderground)
      {
        // Walk underground from the SAFE sphere
        this.transform.GetChild(0).localPosition = Vector3.MoveTowards(this.transform.GetChild(0).localPosition, Vector3.down * this.UndergroundDownAmount, Time.deltaTime * MoveSpeed);
        // On the return, the rise begins within MinDistanceToPlayer of the start point, not of the
        // player.
        if (distance <= this.MinDistanceToPlayer)
        {
          this._walkUnderground = false;
          this._walkUp = true;
        }
      }
      else if (this._walkUp)
      {
        this.transform.GetChild(0).localPosition = Vector3.MoveTowards(this.transform.GetChild(0).localPosition, Vector3.zero, Time.deltaTime * MoveSpeed);
      }

      this.transform.localPosition = Vector3.MoveTowards(this.transform.localPosition, this.AnimationStartPosition, Time.deltaTime * (this._walkUnderground ? this.UndergroundMoveSpeed : this.MoveSpeed));
      
      // Within 0.1 of the start point, the animation resumes and all return flags clear, so Update
      // then idles.
      if (distance <= 0.1f)
      {
        this._animation.Play();
        this._walkUnderground = false;
        this._walkUp = false;
        this._getBackToAnimation = false;
      }
    }

    private void UpdateFollowPlayer()
    {
      var target = PlayerCamera.Instance.Camera.transform.position;

      // Look straight at player
      var distance = Vector3.Distance(this.transform.position, target);
      // LookAt is skipped when practically on the target, where the facing direction would be
      // undefined.
      if (distance > 0.01f)
      {
        this.transform.LookAt(target);
      }

      if (this._walkUnderground)
      {
        // Walk underground from the SAFE sphere
        this.transform.GetChild(0).localPosition = Vector3.MoveTowards(this.transform.GetChild(0).localPosition, Vector3.down * this.UndergroundDownAmount, Time.deltaTime * MoveSpeed);
        // Once within MinDistanceToPlayer of the camera, the child rises back to its local origin
        // and the parent slows to MoveSpeed.
        if (distance <= this.MinDistanceToPlayer)
        {
          this._walkUnderground = false;
          this._walkUp = true;
        }
      }
      else if (this._walkUp)
      {
        this.transform.GetChild(0).localPosition = Vector3.MoveTowards(this.transform.GetChild(0).localPosition, Vector3.zero, Time.deltaTime * MoveSpeed);
      }

      this.transform.position = Vector3.MoveTowards(this.transform.position, target, Time.deltaTime * (this._walkUnderground ? this.UndergroundMoveSpeed : this.MoveSpeed));
    }

    public void RemoveRolf()
    {
      this._animation.Stop();

      this._isRemoving = true;
    }

    public void FollowPlayer()
    {
      this._animation.Stop();

      this._follow = true;
      this._walkUp = false;

      // Example: with UndergroundDistanceToPlayer 7, a chase starting 9 units away goes
      // underground, while one starting 5 units away stays above ground.
      if (Vector3.Distance(this.transform.position, PlayerCamera.Instance.Camera.transform.position) >= UndergroundDistanceToPlayer)
      {
        this._walkUnderground = true;
      }
      else
      {
        this._walkUnderground = false;
      }
    }

    public void UnfollowPlayer()
    {
      this._follow = false;
      // Every return starts underground, whatever the distance.
      this._walkUnderground = true;
      this._walkUp = false;

      this._getBackToAnimation = true;
    }


    private IEnumerator<YieldInstruction> WaitToEnable()
    {
      yield return new WaitForSeconds(1f);

      this.Spirit.SetActive(true);
    }
  }
}
