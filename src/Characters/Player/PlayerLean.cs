/*
 * Serializable lean settings: lean amount and speed, plus multipliers for both while moving.
 */
using System;

namespace Characters.Player
{
    [Serializable]
    public struct PlayerLean
    {
        public float LeanAmount;
        public float LeanSpeed;
        public float LeanAmountMovingMultiplier;
        public float LeanSpeedMovingMultiplier;
    }
}
