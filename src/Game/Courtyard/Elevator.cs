/*
 * Carries the player on an elevator by parenting them to it while they stand inside the trigger,
 * and enables BigSwitchCollider only for that time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Courtyard
{
	public class Elevator : MonoBehaviour
	{
		public BoxCollider BigSwitchCollider;

		private Transform _oldParent;
		private Scene _oldScene;

		private void Start()
		{
			BigSwitchCollider.enabled = false;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				// Looks up the object named Player rather than using the collider that entered.
				GameObject player = GameObject.Find("Player");
				_oldParent = player.transform.parent;
				// Remembered so that exit can restore both the player's parent and scene after the
				// elevator has held them.
				_oldScene = player.scene;
				player.transform.parent = transform;
				BigSwitchCollider.enabled = true;
			}
		}
		
		private void OnTriggerExit(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				StopAllCoroutines();
				GameObject player = GameObject.Find("Player");
				player.transform.parent = _oldParent;
				SceneManager.MoveGameObjectToScene(player, _oldScene);
				BigSwitchCollider.enabled = false;
			}
		}
	}
}
