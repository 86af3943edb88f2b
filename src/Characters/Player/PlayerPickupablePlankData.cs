/*
 * Two inspector-tuned multipliers for movement and camera rotation.
 */
using System;

namespace Characters.Player
{
    [Serializable]
    public class PlayerPickupablePlankData
    {
        public float MovementMultiplier = 0.5f;
        public float CameraRotationMultiplier = 0.8f;

    }
}
