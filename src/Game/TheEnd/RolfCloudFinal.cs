/*
 * Times the final cloud. After StartTimer, a random delay between MinInterval and MaxInterval
 * passes, then RolfCloudFollower spawns SpawnDistance away in a random direction and heads toward
 * this object. A Monster-tagged collider entering this trigger stops the cloud, restarts the timer
 * and asks LastEndStonePuzzle to undo a solve. If the puzzle reports a loss, the countdown is
 * halted.
 */
namespace Game.TheEnd
{
  using UnityEngine;

  public class RolfCloudFinal : MonoBehaviour
  {
    public RolfCloudFollower RolfCloud;

    public float MinInterval = 5f;

    public float MaxInterval = 10f;

    public float SpawnDistance = 2f;

    public LastEndStonePuzzle EndPuzzle;

    private bool _isCountingDown;
    private float _currentTime;

    public bool HasSpawnedCloud { get; private set; }

    // Use this for initialization
    private void Start()
    {
      this.HasSpawnedCloud = false;
      this.RolfCloud.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
      if (this._isCountingDown)
      {
        this._currentTime -= Time.deltaTime;

        if (this._currentTime <= 0.0001f)
        {
          this._isCountingDown = false;

          this.HasSpawnedCloud = true;
          this.RolfCloud.SpawnAt(this.GetSpawnPosition(), this.transform.position);
        }
      }
    }

    private Vector3 GetSpawnPosition()
    {
      var angle = Random.Range(0f, 360f);
      // Rotate accumulates, so each spawn turns this object by a further random yaw, and forward
      // then gives the spawn direction.
      this.transform.Rotate(Vector3.up, angle);
      return this.transform.position + this.transform.forward * SpawnDistance;
    }

    public void ResetCloud()
    {
      
    }

    public void StopMoving()
    {
      this.HasSpawnedCloud = false;
      this.RolfCloud.Deactivate();
      
      this.StartTimer();
    }

    public void FinishTheEnd()
    {
      this.gameObject.SetActive(false);
    }

    public void StartTimer()
    {
      this._currentTime = Random.Range(this.MinInterval, this.MaxInterval);
      this._isCountingDown = true;
    }

    private void OnTriggerEnter(Collider other)
    {
      if (other.tag.Equals("Monster"))
      {
        this.StopMoving();

        // A true result means no solves remained, so the countdown just restarted by StopMoving is
        // cancelled.
        if (this.EndPuzzle.RolfCloudInMiddle(this.RolfCloud.ResetEvent))
        {
          this.HasSpawnedCloud = false;
          this.RolfCloud.Deactivate();
          this._isCountingDown = false;
        }
      }
    }
  }
}
