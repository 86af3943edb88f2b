/*
 * Marks a candle holder as occupied or free by its layer. At Start it counts as used when
 * CandleModel is assigned, recording that model's world position; otherwise CandlePosition stays
 * the zero vector. SetIsUsed puts a used holder on layer 16 and a free one on layer 8.
 */
using UnityEngine;

namespace MireVia {
    public class PickupableCandleHolder : MonoBehaviour {

        public Vector3 CandlePosition { get; private set; }
        public bool IsUsed { get; private set; }
        public GameObject CandleModel;

        private const int playerInteractLayer = 8;
        private const int nonPlayerTriggerLayer = 16;

        private void Start() {
            if (CandleModel != null)
            {
                CandlePosition = CandleModel.transform.position;
                SetIsUsed(true);
            }
            else
            {
                SetIsUsed(false);    
            }
        }

        public void SetIsUsed(bool isUsed) {
            IsUsed = isUsed;
            gameObject.layer = isUsed ? nonPlayerTriggerLayer : playerInteractLayer;
        }
    }
}
