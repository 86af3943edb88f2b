/*
 * Serializable slide settings: delay after sprint, slide drag, downward force and height reset
 * speed.
 */
using System;

namespace Characters.Player
{
    [Serializable]
    public struct PlayerSlide
    {
        public float TimeToSlideAfterSprint;
        public float SlideDrag;
        public float ForceDown;
        public float ResetHeightSpeed;
    }
}
