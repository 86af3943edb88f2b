/*
 * When a monster enters the flashlight cone's trigger, it starts chasing toward the cone's
 * position.
 */
using UnityEngine;
using Characters.Monster;
using Sound;
using UI;

namespace Characters.Player
{
  public class FlashLightCone : MonoBehaviour
  {
    void OnTriggerEnter(Collider other)
    {
      if (other.tag.Equals("Monster"))
      {
        other.GetComponent<MonsterAI>().StartChase(transform.position);
      }
    }
  }
}
