/*
 * Serializable sprint tuning. It holds speed, field of view and headbob targets, and the rates for
 * changing and resetting them. It also holds a strafe multiplier, the air time allowed while still
 * sprinting, a backward stop force and a headbob fade-in time.
 */
using System;

namespace Characters.Player
{
    [Serializable]
    public struct PlayerSprint
    {
        public float SprintSpeed;
        public float SprintFOV;
        public float SprintFovChangeSpeed;
        public float RunSprintSpeedChangeSpeed;
        public float SprintRunSpeedChangeSpeed;
        public float StrafeSprintSpeedMultiplyer;
        public float SprintHeadbobSidewaysAmount;
        public float SprintHeadbobUpwardsAmount;
        public float SprintHeadbobSpeed;
        public float SprintHeight;
        public float SprintHeightChangeSpeed;
        public float ResetHeightSpeed;
        public float AllowedAirTimeToContinueSprint;
        public float ResetFOVSpeed;
        public float StopBackwardsForce;
        public float HeadbobFadeInTime;
    }
}
