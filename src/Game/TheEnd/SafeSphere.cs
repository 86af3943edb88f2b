/*
 * Trigger sphere that starts the RolfCloud in Start, sends it chasing when the player leaves, and
 * sends it back to its animation when the player re-enters.
 */
namespace Game.TheEnd
{
  using UnityEngine;

  public class SafeSphere : MonoBehaviour
  {
    public RolfCloud RolfCloud;

    // Use this for initialization
    void Start()
    {
      this.RolfCloud.SetStart(this);
    }

    private void OnTriggerEnter(Collider other)
    {
      if (other.tag.Equals("Player"))
      {
        this.RolfCloud.UnfollowPlayer();
      }
    }

    private void OnTriggerExit(Collider other)
    {
      if (other.tag.Equals("Player"))
      {
        this.RolfCloud.FollowPlayer();
      }
    }
  }
}
