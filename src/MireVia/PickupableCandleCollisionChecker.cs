/*
 * Turns off its own updates at Start, though collision messages still arrive; once IsDropped is
 * set, any collision clears ShouldMoveWhenDropped on the PickupableCandle under ParentObject.
 */
using UnityEngine;

namespace MireVia
{
    public class PickupableCandleCollisionChecker : MonoBehaviour
    {
        public GameObject ParentObject;
        public bool IsDropped { get; set; }

        private void Start()
        {
            enabled = false;
        }

        private void OnCollisionEnter(Collision other)
        {
            if (IsDropped)
            {
                var candle = ParentObject.GetComponentInChildren<PickupableCandle>();
                candle.ShouldMoveWhenDropped = false;
            }
        }
    } 
}
