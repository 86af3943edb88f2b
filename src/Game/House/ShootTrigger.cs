/*
 * Reacts to objects tagged "Pickupable" entering its trigger. The first hit plays FirstAnimation.
 * Any later hit plays SecondAnimation and, once that finishes, hands the Rigidbody over to physics
 * and deactivates this object.
 */
using System;
using Characters.Player;
using Director;
using Director.Inventory;
using UnityEngine;
using Logger = Director.Logger;

namespace Game.House
{
    public class ShootTrigger : MonoBehaviour
    {
        public Animation Animation;
        public Rigidbody Rigidbody;
        public string FirstAnimation;
        public string SecondAnimation;

        /// <summary>
        /// Set by the first hit, after which every hit takes the second branch and starts its own
        /// wait coroutine.
        /// </summary>
        private bool _fistIsHit;

        private void Start()
        {
            // The body is held in place until the second animation has ended.
            Rigidbody.isKinematic = true;
            Rigidbody.useGravity = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag.Equals("Pickupable"))
            {
                if (!_fistIsHit)
                {
                    Animation.Play(FirstAnimation);
                    _fistIsHit = true;
                }
                else
                {
                    Animation.Play(SecondAnimation);
                    StartCoroutine(WaitForAnimation());
                }
            }
        }

        private System.Collections.IEnumerator WaitForAnimation()
        {
            yield return new WaitForSeconds(0.05f); //Delay so the animation actually started playing
            while (Animation.isPlaying)
            {
                yield return null;
            }

            // The Rigidbody is released to gravity before this object is deactivated.
            Rigidbody.isKinematic = false;
            Rigidbody.useGravity = true;
            gameObject.SetActive(false);
        }
    }
}
