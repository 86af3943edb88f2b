/*
 * Smoother-step easing 6t^5 - 15t^4 + 10t^3, used directly or as the weight of a Vector3 lerp; t =
 * 0, 0.5 and 1 give 0, 0.5 and 1.
 */
using UnityEngine;

namespace Util
{
    public class Curves
    {
        public static float SmootherStep(float time)
        {
            return time * time * time * (time * (6f * time - 15f) + 10f);
        }

        public static Vector3 SmootherStep(Vector3 old, Vector3 target, float time)
        {
            return Vector3.Lerp(old, target, time * time * time * (time * (6f * time - 15f) + 10f));
        }
    }
}
