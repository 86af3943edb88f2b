/*
 * Moves FadeAmount toward 0 for FadeIn or 1 for FadeOut, at FadeSpeed per second of the frame time
 * passed to Update; SetFade picks the goal and the speed.
 */
using UnityEngine;

namespace UI
{
    public class ScreenFader
    {
        public FadeGoal Fade { get; private set; }
        public float FadeAmount { get; private set; }
        public float FadeSpeed{ get; private set; }
        
        public void OnEnable()
        {
            Fade = FadeGoal.FadeIn;
            FadeAmount = 0.0f;
        }

        public void Update(float deltaTime)
        {
            if (HasReachedTarget == false)
            {
                float target = GetCurrentTarget();
                FadeAmount = Mathf.MoveTowards(FadeAmount, target, FadeSpeed * deltaTime);
            }
        }

        /// <summary>
        /// Anything within 0.001 of zero counts as no fade, the same tolerance that
        /// HasReachedTarget uses.
        /// </summary>
        public bool ShowFade { get { return Mathf.Abs(FadeAmount) > 0.001f; } }

        public bool HasReachedTarget
        {
            get
            {
                float target = GetCurrentTarget();
                return Mathf.Abs(target - FadeAmount) < 0.001f;
            }
        }

        private float GetCurrentTarget()
        {
            return Fade == FadeGoal.FadeIn ? 0.0f : 1.0f;
        }

        public void SetFade(FadeGoal goal, float time)
        {
            Fade = goal;
            if(Mathf.Abs(time) < 0.01f)
            {
              FadeAmount = GetCurrentTarget();
            }
            else
            {
                // The speed is the inverse of the time: 0.5 s gives 2 per second, so a full fade
                // takes 0.5 s. Times under 0.01 s jump straight to the target instead.
                FadeSpeed = 1 / time;
            }
        }

        public enum FadeGoal { FadeIn, FadeOut}
    }
}
