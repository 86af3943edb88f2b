/*
 * Moves a cloud toward the player camera, or toward a destination set by SpawnAt, with a sideways
 * sine sway and yaw-only facing. Touching a Player-tagged collider runs ResetEvent and freezes it.
 * Deactivate stops motion and particles and disables the object four seconds later, while SpawnAt
 * places, enables and restarts it.
 */
namespace Game.TheEnd
{
  using System.Collections.Generic;
  using System.Linq;
  using Characters.Player;
  using Director;
  using UnityEngine;

  public class RolfCloudFollower : MonoBehaviour
  {
    public float Speed = 1f;

    public float SidewaysSpeed = 1f;

    public float UpAmountOffset;

    public float SidewaysAmount = 1f;

    public string ResetEvent;

    private bool _hasOtherDestination;

    private float _time;

    private bool _isActive;

    private Vector3 _originalPosition;

    private Vector3 _otherDestination;

    private List<ParticleSystem> _particles;

    // Awake, as the final cloud's Start deactivates this object before its own Start could run.
    private void Awake()
    {
      this._originalPosition = this.transform.position;
      this._isActive = true;
      // The particles must sit under the first child of the first child for this lookup.
      this._particles = this.transform.GetChild(0).GetChild(0).GetComponentsInChildren<ParticleSystem>().ToList();
    }

    // Update is called once per frame
    private void Update()
    {
      if (this._isActive)
      {
        var target = PlayerCamera.Instance.Camera.transform.position;

        if (this._hasOtherDestination)
        {
          target = this._otherDestination;
        }

        // Up position offset
        target += this.transform.up * this.UpAmountOffset;

        this._time += Time.deltaTime * this.SidewaysSpeed;
        // Sin of the accumulated time swings between -1 and 1; with SidewaysSpeed 1, one full
        // swing takes about 6.28 seconds.
        var multiplier = Mathf.Sin(this._time);

        // The sway moves up to SidewaysAmount per second.
        this.transform.position += transform.right * (multiplier * this.SidewaysAmount * Time.deltaTime);
        this.transform.position = Vector3.MoveTowards(this.transform.position, target, Time.deltaTime * this.Speed);

        this.transform.LookAt(target);
        // Keeping only yaw holds the cloud upright while it faces the raised target.
        this.transform.localRotation = Quaternion.Euler(0f, this.transform.localEulerAngles.y, 0f);
      }
    }

    private void OnTriggerEnter(Collider other)
    {
      if (other.tag.Equals("Player"))
      {
        Manuscriptor.RunEvent(this.ResetEvent);

        this._isActive = false;
      }
    }

    public void ResetCloud()
    {
      // _hasOtherDestination is left unchanged, so a cloud placed by SpawnAt keeps heading to that
      // target.
      this.transform.position = this._originalPosition;
      this._isActive = true;
    }

    public void SpawnAt(Vector3 position, Vector3 target)
    {
      this.transform.position = position;
      this._hasOtherDestination = true;
      this._otherDestination = target;
      this._isActive = true;
      this.gameObject.SetActive(true);

      foreach (ParticleSystem particle in this._particles)
      {
        particle.Play();
      }
    }

    public void Deactivate()
    {
      this._isActive = false;
      foreach (ParticleSystem particle in this._particles)
      {
        particle.Stop();
      }

      // Stopped particle systems keep their live particles by default, so the object stays on for
      // four seconds before it is disabled.
      StartCoroutine(this.DeactivateAfter(4f));
    }

    private IEnumerator<YieldInstruction> DeactivateAfter(float time)
    {
      yield return new WaitForSeconds(time);

      this.gameObject.SetActive(false);
    }
  }
}
