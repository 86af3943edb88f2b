/*
 * Runs named Manuscriptor events when a collider enters, stays in or leaves this trigger, with one
 * event name per phase and an optional tag filter. By default the whole object is deactivated
 * after the first event it runs, so later phases never fire. In the editor, box colliders are
 * drawn as blue cubes.
 */
using UnityEngine;
using System;

namespace Director
{
    public class TriggerEvent : MonoBehaviour
    {
        public string ColliderTag;

        public string OnEnter;
        /// <summary>
        /// This event fires on every physics step while a collider overlaps the trigger, unless the
        /// object was deactivated after its first run.
        /// </summary>
        public string OnStay;
        public string OnExit;

        public bool DisableAfterTriggered = true;
       

        void OnTriggerEnter(Collider other)
        {
            TryRunTrigger(OnEnter, other);
        }

        void OnTriggerStay(Collider other)
        {
            TryRunTrigger(OnStay, other);
        }

        void OnTriggerExit(Collider other)
        {
            TryRunTrigger(OnExit, other);
        }

        void TryRunTrigger(string triggerEvent, Component other)
        {
            if (!ShouldHandleEvent(triggerEvent, other))
            {
                return;
            }

            Manuscriptor.RunEvent(triggerEvent);

            if (DisableAfterTriggered)
            {
                gameObject.SetActive(false);
            }
        }

        private bool ShouldHandleEvent(string triggerEvent, Component other)
        {
            if (other == null)
            {
                return false;
            }

            // An empty event name means that phase is not used.
            if (triggerEvent.Length == 0)
            {
                return false;
            }

            var hasColliderTag = ColliderTag.Equals(other.tag);

            // An empty ColliderTag accepts any collider.
            return ColliderTag.Length == 0 || hasColliderTag;
        }

        public void OnDrawGizmosSelected()
        {
            var targets = GetComponents<BoxCollider>();
            if (targets != null)
                foreach (BoxCollider target in targets)
                {
                    var opm = Gizmos.matrix;
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(0, 0.2f, 0.7f, 0.5f);
                    Gizmos.DrawCube(target.center, target.size);
                    Gizmos.matrix = opm;
                }
        }
    }
}
