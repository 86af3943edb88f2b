/*
 * Serializable crouch settings: crouch speed, crouch height, and the speeds for setting and
 * resetting height.
 */
using System;

namespace Characters.Player
{
    [Serializable]
    public struct PlayerCrouch
    {
        public float CrouchSpeed;
        public float CrouchHeight;
        public float SetHeightSpeed;
        public float ResetHeightSpeed;

    }
}
