/*
 * Drops one axis of a Vector3: XY keeps x and y, and XZ keeps x and z.
 */
using UnityEngine;

namespace Util
{
    public static class Vector3Extensions
    {
        public static Vector2 XY(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.y);
        }

        public static Vector2 XZ(this Vector3 vector)
        {
            return new Vector2(vector.x, vector.z);
        }
    }
}
