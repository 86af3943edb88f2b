/*
 * Checks that LODCalculator.GetLODs builds squares centred on a position's X and Z, ignoring its
 * Y.
 */
using UnityEngine;
using Util;
using Xunit;

namespace Game.Tests.SaveSoundOptionsInput
{
    public class LODCalculatorTests
    {
        [Fact]
        public void LevelsAreSquaresAroundThePositionInXZ()
        {
            var all = LODCalculator.GetLODs(new Vector3(100, 2, 7000), null);
            Assert.Equal(new Vector2(100, 7000), all[0][0].center);
            Assert.Equal(10000f, all[0][0].width);

            var levels = LODCalculator.GetLODs(new Vector3(100, 2, 7000), new[] { 10f, 20f, 40f });
            Assert.Equal(2, levels.Length);
            // 100 - 10 = 90 and 7000 - 10 = 6990: the first level's square is 20 wide, the second
            // size given.
            Assert.Equal(new Rect(90, 6990, 20, 20), levels[0][0]);
        }
    }
}
