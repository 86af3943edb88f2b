/*
 * Two serializable groups of tuning values with no logic of their own, edited in the inspector.
 */
using System;
using UnityEngine;

namespace Characters.Player
{
    /// <summary>
    /// Candle values: a position offset, the speeds used while moving, starting and placing, a
    /// rotation speed, and the distances for dropping and for placing on a surface or in the air.
    /// </summary>
    [Serializable]
    public class PlayerPickupableCandleData
    {
        public Vector3 PositionOffset;

        public float PositionSpeed = 20f;
        public float PositionSpeedStart = 4f;
        public float PositionSpeedPlace = 3f;
        public float RotationSpeed = 200;
        
        public float DropDistanceFromPoint = 0.1f;
        public float PlaceDistance = 1f;
        public float PlaceDistanceAir = 0.5f;
    }

    /// <summary>
    /// General pickupable values: follow speed, throw force and timing limits, distances to the
    /// player, rotation speed, and a flag for rotating in X.
    /// </summary>
    [Serializable]
    public class PlayerPickupableData
    {
        public float Speed = 20f;
        public float ThrowForce = 350f;
        public float DistanceToPlayer = 0.5f;
        public float RotatingDistanceToPlayer = 0.3f;
        public float RotationSpeed = 0.01f;
        public float ThrowMaxTime = 1f;
        public float ThrowMinTime = 0.1f;
        public float ThrowMaxOffset = 0.2f;
        public float ThrowChargeDownAmount = 0.3f;
        public float ThrowForceUpAmount = 0.3f;
        public bool RotateInX = true;
    }
}
