/*
 * Tracks whether the player stands in this trigger volume. StartTrigger must be called first: it
 * takes the Animator from MazeSeal's last totem particle and starts a wait. After one second, the
 * wait lasts until the player is inside and that animation has played. It then runs EventName and
 * deactivates this object.
 */
using System.Collections;
using UnityEngine;

namespace Game.Maze
{
    public class MazeOpenTrigger : MonoBehaviour
    {
        public MazeSeal MazeSeal;
        public string EventName;

        private bool _playerInPlace;
        private Animator _trailAnimator;

        void Start()
        {

        }

        public void OnDrawGizmosSelected()
        {
            // Draws each box collider on this object as a translucent cube in local space, then
            // restores the gizmo matrix.
            var boxes = GetComponents<BoxCollider>();
            if (boxes != null)
            {
                foreach (var box in boxes)
                {
                    var previousMatrix = Gizmos.matrix;
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(0f, 0.7f, 0.7f, 0.5f);
                    Gizmos.DrawCube(box.center, box.size);
                    Gizmos.matrix = previousMatrix;
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            // Only colliders tagged "Player" change the flag.
            if (other.tag.Equals("Player"))
                _playerInPlace = true;
        }

        void OnTriggerExit(Collider other)
        {
            if (other.tag.Equals("Player"))
                _playerInPlace = false;
        }

        IEnumerator WaitForPlayerAndAnimation()
        {
            yield return new WaitForSeconds(1);
            // normalizedTime on layer 0 counts plays, so 0.9999 means the first play has nearly
            // finished.
            while (!_playerInPlace || _trailAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9999f)
                yield return null;
            Director.Manuscriptor.RunEvent(EventName);
            // Deactivating ends the trigger, so the event runs once per StartTrigger.
            gameObject.SetActive(false);
        }

        public void StartTrigger()
        {
            _trailAnimator = MazeSeal.LastTotemParticle.GetComponent<Animator>();
            StartCoroutine(WaitForPlayerAndAnimation());
        }
    }
}
