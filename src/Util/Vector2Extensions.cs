/*
 * Vector2 helpers: a strict inside-rect test and widening to a Vector3.
 */
using UnityEngine;

namespace Util
{
    public static class Vector2Extensions
    {
        public static bool IsInside(this Vector2 vector, Rect rect)
        {
            // The bounds are strict, so a point lying exactly on an edge counts as outside.
            return vector.x > rect.min.x && vector.x < rect.max.x &&
                   vector.y > rect.min.y && vector.y < rect.max.y;
        }

        public static Vector3 AsVector3(this Vector2 vector, float zValue = 0)
        {
            // x and y are kept, and the extra value goes into z.
            return new Vector3(vector.x, vector.y, zValue);
        }
    }
}
