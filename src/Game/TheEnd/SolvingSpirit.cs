/*
 * Drives a spirit's solution animation while the player stands in its trigger, and turns its
 * parent to face the player camera every frame they are inside. Entering faces the player and,
 * after a short delay, fires the trigger picked by the last index given to SetAnimationTrigger;
 * leaving fires the cancel trigger. ShowSwarm and RemoveSwarm set a flag that blocks further
 * solution triggers, and RemoveSwarm also stops the particles and fades the light out. Separately,
 * when HasRandomClips is set, Update picks a new random swarm clip near the end of each loop of
 * layer 0's current state.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;

namespace Game.TheEnd
{
    public class SolvingSpirit : MonoBehaviour
    {
        public Animator SolutionAnimator;
        public ParticleSystem SwarmParticle;

        public bool HasRandomClips;
        public string RandomnSwarmClipName;
        public string CancelTrigger;
        public List<string> SolutionAnimationTriggers;

        private bool _playerInside;
        private bool _showOnlySwarm;
        private bool _hasSwitchedClip;
        private int _currentIndex;

        private const float WaitBeforeAnimation = 0.3f;

        private void Update()
        {
            if (HasRandomClips)
            {
                // The integer part of normalizedTime counts completed loops, so the modulo keeps
                // only the progress in the current loop, e.g. 2.93 becomes 0.93.
                float normalized = SolutionAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
                // Re-arms the switch below 70% of the loop, so the pick below runs only once per
                // loop, somewhere between 0.9 and the wrap.
                if (normalized < 0.7f)
                {
                    _hasSwitchedClip = false;
                }

                if (!_hasSwitchedClip && normalized > 0.9f)
                {
                    _hasSwitchedClip = true;
                    // The integer overload excludes the max, so the float parameter gets 0, 1 or
                    // 2.
                    int randomIndex = Random.Range(0, 3);
                    SolutionAnimator.SetFloat(RandomnSwarmClipName, randomIndex);
                }
            }

            if (_playerInside)
            {
                TurnToPlayer();
            }
        }

        void TurnToPlayer()
        {
            transform.parent.LookAt(PlayerCamera.Instance.Camera.transform.position);
            // LookAt aims the parent's +Z at the camera; the extra -90° turn about its own Y then
            // brings a different local axis to face the player.
            transform.parent.localRotation *= Quaternion.Euler(0, -90, 0);
        }

        void Start()
        {
            
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                TurnToPlayer();
                _playerInside = true;
                if (!_showOnlySwarm)
                {
                    StartCoroutine(WaitForTurn());
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                _playerInside = false;
                SolutionAnimator.SetTrigger(CancelTrigger);
            }
        }

        /// <summary>
        /// The index is stored even when no trigger fires, so the next OnTriggerEnter plays it
        /// through WaitForTurn; it must be a valid index into SolutionAnimationTriggers.
        /// </summary>
        public void SetAnimationTrigger(int index)
        {
            _currentIndex = index;
            if (_playerInside && !_showOnlySwarm)
            {
                SolutionAnimator.SetTrigger(SolutionAnimationTriggers[_currentIndex]);
            }
        }

        public void ShowSwarm()
        {
            _showOnlySwarm = true;
            SolutionAnimator.SetTrigger(CancelTrigger);
        }

        public void RemoveSwarm()
        {
            _showOnlySwarm = true;
            SolutionAnimator.SetTrigger(CancelTrigger);

            // Each direct child is expected to hold a ParticleSystem somewhere beneath it.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).GetComponentInChildren<ParticleSystem>().Stop();
            }
            GetComponent<Lake.LightFader>().FadeOut();
            SwarmParticle.Stop();
        }

        private IEnumerator WaitForTurn()
        {
            yield return new WaitForSeconds(WaitBeforeAnimation);
            
            // _currentIndex is read after the delay, so an index set during the wait is the one
            // played.
            SolutionAnimator.SetTrigger(SolutionAnimationTriggers[_currentIndex]);
        }
    }
}
