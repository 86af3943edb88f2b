/*
 * Builds rectangles on the XZ plane around a position, with one array per level of detail, to tile
 * nested square distance bands. Level 0 is a single square whose half-width is lodLevels[0]. Each
 * later level fills the ring between the previous level's square and its own, cut into smaller
 * rects by RectExtensions.Split. The last level yields null and is dropped, so n levels give n-1
 * arrays. With no levels, one 10000-unit square is returned.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Util
{
    public class LODCalculator
    {
        /// <summary>
        /// Split depths passed to Split: 3 cuts a cell into 4 columns by 2 rows (8 rects), and 2
        /// cuts it into 2 by 2 (4 rects).
        /// </summary>
        private const int SPLIT_0CORNERS = 3;
        private const int SPLIT_4CORNERS = 2;

        public static Rect[][] GetLODs(Vector3 startPosition, float[] lodLevels)
        {
            if (lodLevels == null || lodLevels.Length == 0)
                return ShowAllLODS(startPosition);

            // Every level starts from a zero-size rect at the position's X and Z; the null
            // returned for the last index is filtered out here.
            return Enumerable.Range(0, lodLevels.Length)
                .Select(i => GenerateLodLevel(new Rect(startPosition.XZ(), Vector2.zero), i, lodLevels))
                .Where(p => p != null)
                .ToArray();
        }

        private static Rect[] GenerateLodLevel(Rect startPosition, int index, float[] lodLevels)
        {
            // Level 0 is a square from the position minus lodLevels[0] to the position plus it;
            // for example, 10 gives a 20 by 20 square centred on the position.
            if (index == 0)
                return new[] {
                    startPosition.Move(-Vector2.one*lodLevels[0]).OfSize(Vector2.one*lodLevels[0]*2)
                };
            else if (lodLevels.Length > index + 1)
            {
                // The ring's inner square has half-width lodLevels[index - 1], and cornerSkipSize
                // is its full width. Example with levels {10, 30, 60} at index 1: the inner
                // half-width is 10, outerSize is 30 and halfSize is 15.
                var cornerSkipSize = lodLevels[index - 1]*Vector2.one*2;
                var outerSize = lodLevels[index];
                var halfSize = outerSize/2;

                // In that example the up and down cells are 15 by 20 and the middle cell is 20 by
                // 20.
                var upDownCellSize = new Vector2(halfSize, outerSize - cornerSkipSize.y/2);
                var middleCellSize = new Vector2(outerSize - cornerSkipSize.x/2, cornerSkipSize.y);

                // MoveUp lowers y, so the top band spans y from position-30 to position-10. The
                // bottom band mirrors it, and the middle cells cover x from -30 to -10 and from 10
                // to 30, beside the inner square.
                var upCell = startPosition
                    .MoveUp(outerSize)
                    .OfSize(upDownCellSize);

                var middleCell = startPosition
                    .MoveUp(cornerSkipSize.y/2)
                    .OfSize(middleCellSize);

                var downCell = startPosition
                    .MoveDown(cornerSkipSize.y/2)
                    .OfSize(upDownCellSize);

                // There are four top cells at x offsets -30, -15, 0 and 15 with 8 rects each, two
                // middle cells with 4 each, and four bottom cells with 8 each, which gives 72
                // rects per ring.
                return ArrayExtensions.ConcatArrays(
                    upCell.MoveLeft(outerSize).Split(SPLIT_0CORNERS),
                    upCell.MoveLeft(halfSize).Split(SPLIT_0CORNERS),
                    upCell.Split(SPLIT_0CORNERS),
                    upCell.MoveRight(halfSize).Split(SPLIT_0CORNERS),

                    middleCell.MoveLeft(outerSize).Split(SPLIT_4CORNERS),
                    middleCell.MoveRight(cornerSkipSize.x/2).Split(SPLIT_4CORNERS),

                    downCell.MoveLeft(outerSize).Split(SPLIT_0CORNERS),
                    downCell.MoveLeft(halfSize).Split(SPLIT_0CORNERS),
                    downCell.Split(SPLIT_0CORNERS),
                    downCell.MoveRight(halfSize).Split(SPLIT_0CORNERS)
                    );

            }

            // Reached only for the last index, so the final entry of lodLevels never becomes a
            // ring's outer size.
            return null;
        }

        private static Rect[][] ShowAllLODS(Vector3 startPosition)
        {
            // The fallback with no levels is one 10000 by 10000 square centred on the position's X
            // and Z, as a single one-element level.
            return new[] {new[] {new Rect(startPosition.XZ() - Vector2.one*5000, Vector2.one*10000)}};
        }
    }
}
