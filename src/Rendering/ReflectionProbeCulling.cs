/*
 * Turns each reflection probe on only while the player camera is within its range. Every enabled
 * instance sits in a shared static list and polls once a second from a coroutine.
 * RefreshAllReflectionProbeCulling updates all listed instances at once, without waiting for the
 * next poll.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using UnityEngine;
using UnityEngine.Rendering;

namespace Rendering
{
    [RequireComponent(typeof (ReflectionProbe))]
    public class ReflectionProbeCulling : MonoBehaviour
    {
        /// <summary>
        /// Shared by all instances and created on first use.
        /// </summary>
        private static List<ReflectionProbeCulling> _cullers;
        private ReflectionProbe _reflectionProbe;
        private bool _started;
        public float ReflectionProbeRange = 100.0f;

        private static List<ReflectionProbeCulling> Cullers
        {
            get
            {
                if (_cullers == null)
                {
                    _cullers = new List<ReflectionProbeCulling>();
                }
                return _cullers;
            }
        }

        public static void RefreshAllReflectionProbeCulling()
        {
            foreach (ReflectionProbeCulling culler in Cullers)
            {
                culler.UpdateCulling();
            }
        }

        public void OnEnable()
        {
            Cullers.Add(this);
            _reflectionProbe = GetComponent<ReflectionProbe>();
            // On the first enable OnEnable runs before Start, so only Start launches the loop.
            // Later re-enables restart it here, which keeps one loop per instance.
            if (_started)
            {
                StartCoroutine(UpdateReflectionProbes());
            }
        }

        public void Start()
        {
            _started = true;
            StartCoroutine(UpdateReflectionProbes());
        }

        public void OnDisable()
        {
            // Stops the polling loop; re-enabling adds the component back to the list and
            // restarts polling from OnEnable.
            StopAllCoroutines();
            Cullers.Remove(this);
        }

        private IEnumerator UpdateReflectionProbes()
        {
            while (true)
            {
                UpdateCulling();
                yield return new WaitForSeconds(1.0f);
            }
        }

        private void UpdateCulling()
        {
            // Strictly less than the range: with range 100, a camera exactly 100 units away
            // disables the probe.
            _reflectionProbe.enabled = Vector3.Distance(PlayerCamera.GetCameraPosition(), transform.position) < ReflectionProbeRange;
        }

        private void OnDrawGizmosSelected()
        {
            Color oldColor = Gizmos.color;
            Gizmos.color = new Color(0.4f,0.9f,0.7f,0.7f);
            Gizmos.DrawWireSphere(transform.position, ReflectionProbeRange);
            Gizmos.color = oldColor;
        }
    }
}
