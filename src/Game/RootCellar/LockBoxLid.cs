/*
 * Opens a lid once all three keyholes report Open: Update polls them each frame, locks all three
 * open so their keys stay in, clears isClosed so this runs only once, and rotates the lid to -130
 * degrees about x.
 */
using System.Collections;
using UnityEngine;

namespace Game.RootCellar
{
    public class LockBoxLid : MonoBehaviour
    {
        public LockBoxKeyHole Lock1;
        public LockBoxKeyHole Lock2;
        public LockBoxKeyHole Lock3;

        private bool isClosed;

        private void OnEnable()
        {
            this.isClosed = true;

        }

        private void Update()
        {
            if (this.isClosed && this.Lock1.Open && this.Lock2.Open && this.Lock3.Open)
            {
                Lock1.LockOpen();
                Lock2.LockOpen();
                Lock3.LockOpen();
                isClosed = false;
                StartCoroutine(OpenLid());
            }
        }

        private IEnumerator OpenLid()
        {
            yield return new WaitForRotation(transform, Quaternion.Euler(-130f, 0f, 0f), 180f, true);
        }
    }
}
