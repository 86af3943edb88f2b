/*
 * Pure helpers that return a new Rect that has been moved, resized, inset or subdivided, plus
 * conversions to 3D vectors. Vertical names treat y as growing downward: MoveUp subtracts from y
 * and MoveDown adds to it. Split halves a rect recursively, choosing the axis by the parity of the
 * count. LODCalculator chains these helpers to tile its distance rings.
 */
using UnityEngine;

namespace Util
{
    public static class RectExtensions
    {
        public static Rect IndentLeft(this Rect rect, float distance)
        {
            // Moves the left edge right by distance and narrows the width by the same amount, so
            // the right edge stays put.
            return new Rect(rect.position + Vector2.right*distance, rect.size + Vector2.left*distance);
        }

        public static Rect IndentDown(this Rect rect, float distance)
        {
            // Adds distance to y and takes it off the height, so the edge at y + height stays
            // fixed.
            return new Rect(rect.position - Vector2.down*distance, rect.size - Vector2.up*distance);
        }

        public static Rect AtPosition(this Rect rect, Vector2 position)
        {
            return new Rect(position, rect.size);
        }

        public static Rect OfSize(this Rect rect, Vector2 size)
        {
            return new Rect(rect.position, size);
        }

        public static Rect MinSquare(this Rect rect)
        {
            // Keeps the position and uses the smaller side for both sides; a 30 by 10 rect becomes
            // 10 by 10.
            var minimumSize = Mathf.Min(rect.size.x, rect.size.y);
            return new Rect(rect.position, new Vector2(minimumSize, minimumSize));
        }

        public static Rect OfWidth(this Rect rect, float width)
        {
            return new Rect(rect.position, new Vector2(width, rect.size.y));
        }

        public static Rect OfHeight(this Rect rect, float height)
        {
            return new Rect(rect.position, new Vector2(rect.size.x, height));
        }

        public static Rect MoveUp(this Rect rect, float amount)
        {
            // Vector2.down is (0, -1), so this lowers y; MoveDown below raises it.
            return new Rect(rect.position + Vector2.down*amount, rect.size);
        }

        public static Rect MoveDown(this Rect rect, float amount)
        {
            return new Rect(rect.position + Vector2.up*amount, rect.size);
        }

        public static Rect MoveLeft(this Rect rect, float amount)
        {
            return new Rect(rect.position + Vector2.left*amount, rect.size);
        }

        public static Rect MoveRight(this Rect rect, float amount)
        {
            return new Rect(rect.position + Vector2.right*amount, rect.size);
        }

        public static Rect Move(this Rect rect, Vector2 amount)
        {
            return new Rect(rect.position + amount, rect.size);
        }

        public static Rect[] Split(this Rect rect, int divideCount)
        {
            // An even non-zero count halves the height and recurses with count - 1, an odd count
            // halves the width, and zero returns the rect itself. Each step doubles the output, so
            // count n gives 2^n rects. Example: Split(2) on a 20 by 20 rect at the origin gives
            // four 10 by 10 cells, with the lower-y row first.
            if (divideCount != 0 && divideCount%2 == 0)
            {
                var height2 = rect.size.y/2;
                return ArrayExtensions.ConcatArrays(
                    rect.OfHeight(height2).Split(divideCount - 1),
                    rect.OfHeight(height2).MoveDown(height2).Split(divideCount - 1)
                    );
            }
            else if (divideCount%2 == 1)
            {
                var width2 = rect.size.x/2;
                return ArrayExtensions.ConcatArrays(
                    rect.OfWidth(width2).Split(divideCount - 1),
                    rect.OfWidth(width2).MoveRight(width2).Split(divideCount - 1)
                    );
            }

            return new[] {rect};
        }

        public static Vector3 Position3D(this Rect rect, float height)
        {
            // Puts the rect's x and y on world X and Z, with the given height as Y; this reverses
            // Vector3Extensions.XZ.
            return new Vector3(rect.x, height, rect.y);
        }
        public static Vector3 Size3D(this Rect rect, float height)
        {
            return new Vector3(rect.width, height, rect.height);
        }



        public static Rect Inflate(this Rect rect, float amount)
        {
            // Grows every side by amount, so width and height each gain 2 * amount; a negative
            // amount shrinks the rect.
            return new Rect(rect.x - amount, rect.y - amount, rect.width + amount * 2, rect.height + amount * 2);
        }
    }
}
