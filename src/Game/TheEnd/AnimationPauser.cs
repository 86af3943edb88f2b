/*
 * Freezes an animation at start and lets it run only while the player is inside this object's
 * trigger. Entering eases the playback speed up to 1, and leaving eases it back down to 0. A
 * legacy Animation is used when one is assigned, otherwise the Animator, and Start and both
 * trigger handlers make the same choice.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.TheEnd
{
    public class AnimationPauser : MonoBehaviour
    {
        public Animation AnimationToPause;
        public Animator AnimatorToPause;
        public float FadeSpeed;

        private string _clipName;
        
        void Start ()
        {
            if (AnimationToPause != null)
            {
                // The name is taken from the default clip, and the fade coroutine looks up that
                // clip's state by this name.
                _clipName = AnimationToPause.clip.name;
                AnimationToPause[_clipName].speed = 0.0f;
            }
            else if (AnimatorToPause != null)
            {
                AnimatorToPause.speed = 0.0f;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                // Stops any fade still running, so an exit fade and an entry fade never fight over
                // the speed.
                StopAllCoroutines();

                if (AnimationToPause != null)
                {
                    StartCoroutine(FadeAnimationSpeed(1.0f));
                }
                else if (AnimatorToPause != null)
                {
                    StartCoroutine(FadeAnimatorSpeed(1.0f));
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                StopAllCoroutines();

                if (AnimationToPause != null)
                {
                    StartCoroutine(FadeAnimationSpeed(0.0f));
                }
                else if (AnimatorToPause != null)
                {
                    StartCoroutine(FadeAnimatorSpeed(0.0f));
                }
            }
        }

        private IEnumerator FadeAnimationSpeed(float targetSpeed)
        {
            // Each frame moves the speed at most Time.deltaTime * FadeSpeed toward the target.
            // Example: FadeSpeed 2 at 60 frames per second steps about 0.033 per frame, so going
            // from 0 to 1 takes about half a second. Once within 0.001, the loop ends and the
            // exact target is set.
            while (Math.Abs(AnimationToPause[_clipName].speed - targetSpeed) > 0.001f)
            {
                AnimationToPause[_clipName].speed = Mathf.MoveTowards(AnimationToPause[_clipName].speed, targetSpeed, Time.deltaTime * FadeSpeed);

                yield return null;
            }

            AnimationToPause[_clipName].speed = targetSpeed;
        }

        private IEnumerator FadeAnimatorSpeed(float targetSpeed)
        {
            // Same easing as FadeAnimationSpeed, applied to the Animator's overall speed.
            while (Math.Abs(AnimatorToPause.speed - targetSpeed) > 0.001f)
            {
                AnimatorToPause.speed = Mathf.MoveTowards(AnimatorToPause.speed, targetSpeed, Time.deltaTime * FadeSpeed);

                yield return null;
            }

            AnimatorToPause.speed = targetSpeed;
        }
    }
}
