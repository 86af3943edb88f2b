/*
 * Each time the object is enabled, grows a fire particle from zero scale and fades a light and a
 * wide light up to their targets, then keeps both flickering with Perlin noise while the object
 * stays active. StopAllCoroutines runs first, so re-enabling restarts both fades from the start
 * instead of running a second pair.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.TheFire
{
    public class SpeakyFireStarter : MonoBehaviour
    {

        public GameObject FireParticle;
        public Light FireLight;
        public SoftPointLight FireWideLight;

        public Vector3 TargetParticleScale;
        public float TargetIntensity;
        public float TargetWideIntensity;
        public float ParticleFadeInSpeed = 0.5f;
        public float LightFadeInSpeed = 0.5f;
        public float LightVariance = 0.1f;
        public float LightAnimationSpeed = 1f;

        private void OnEnable()
        {
            StopAllCoroutines();
            FireParticle.transform.localScale = Vector3.zero;
            // The wide light is not reset, so it fades from whatever intensity it last had.
            FireLight.intensity = 0f;
            StartCoroutine(FadeInParticle());
            StartCoroutine(FadeInLight());
        }

        IEnumerator FadeInParticle()
        {
            FireParticle.SetActive(true);
            // MoveTowards clamps on the target, so the scale ends equal and the loop exits.
            while (FireParticle.transform.localScale != TargetParticleScale)
            {
                FireParticle.transform.localScale = Vector3.MoveTowards(FireParticle.transform.localScale, TargetParticleScale, Time.deltaTime * ParticleFadeInSpeed);
                yield return null;
            }
        }

        IEnumerator FadeInLight()
        {
            FireLight.gameObject.SetActive(true);
            // Only the main light ends the fade; the wide light is then set directly by the
            // flicker loop below.
            while (Math.Abs(FireLight.intensity - TargetIntensity) > 0.01f)
            {
                FireLight.intensity = Mathf.MoveTowards(FireLight.intensity, TargetIntensity, Time.deltaTime * LightFadeInSpeed);
                FireWideLight.Intensity = Mathf.MoveTowards(FireWideLight.Intensity, TargetWideIntensity, Time.deltaTime * LightFadeInSpeed);
                yield return null;
            }

            while (gameObject.activeSelf)
            {
                // PerlinNoise gives about 0 to 1, mapped to ±LightVariance, e.g. 0.75 with
                // variance 0.1 gives +0.05; both lights get the same offset.
                float noise = Mathf.PerlinNoise(Time.time * LightAnimationSpeed, 0f) * LightVariance * 2 - LightVariance;
                FireLight.intensity = TargetIntensity + noise;
                FireWideLight.Intensity = TargetWideIntensity + noise;
                yield return null;
            }
        }
    }
}
