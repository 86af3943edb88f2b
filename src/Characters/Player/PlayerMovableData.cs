/*
 * Plain serializable tuning values, edited in the inspector: a distance, a speed, and three
 * multipliers.
 */
using System;

namespace Characters.Player
{
    [Serializable]
    public class PlayerMovableData 
    {
        public float MaxDistance = 2f;
        public float MoveSpeed = 1f;
        public float CameraRotationMultiplier = 0.5f;
        public float MovementMultiplier = 0.5f;
        public float MaxVelocity = 1f;
    }
}
