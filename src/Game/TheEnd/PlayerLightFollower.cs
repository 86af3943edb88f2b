/*
 * Keeps this object at the player camera's position every frame.
 */
namespace Game.TheEnd
{
  using Characters.Player;
  using UnityEngine;

  public class PlayerLightFollower : MonoBehaviour
  {
    private void Update()
    {
      this.transform.position = PlayerCamera.Instance.Camera.transform.position;
    }
  }
}
