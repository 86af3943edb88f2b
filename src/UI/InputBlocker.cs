/*
 * Keeps its GameObject active for TimeBeforeDisable seconds, 0.5 by default, after Start, then
 * deactivates it.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    public class InputBlocker : MonoBehaviour
    {
        public float TimeBeforeDisable = 0.5f;

        private void Start()
        {
            StartCoroutine(DisableAfter(TimeBeforeDisable));
        }

        private IEnumerator DisableAfter(float time)
        {
            // WaitForSeconds counts scaled time, so the wait does not advance while Time.timeScale
            // is 0.
            yield return new WaitForSeconds(time);
            gameObject.SetActive(false);
        }
    }
}
