/*
 * Editor tool on a Terrain object. It scatters TreeCount random points and draws them as cyan
 * gizmo lines. It also holds a 128 by 128 boolean mask over a 2000-unit square centred on the
 * origin. Mask cells can be set or cleared by grid index or by world position. In paint mode every
 * cell is drawn, red when excluded and green when included. Heights come from
 * Terrain.SampleHeight.
 */
using UnityEngine;

namespace World
{
    [ExecuteInEditMode]
    public class TreeGenerator : MonoBehaviour
    {
        public int TreeCount = 100;
        /// <summary>
        /// Replaced by an array of TreeCount points on each GenerateTerrain call.
        /// </summary>
        private Vector3[] _propPositions = new Vector3[100];

        private const int MaskResulution = 128;
        /// <summary>
        /// Stored row by row: cell (x, z) lives at x + z * 128, so z picks the row.
        /// </summary>
        private bool[] _skipGenerationMash = new bool[MaskResulution*MaskResulution];
        
        private Terrain _terrain;
        private bool _inPaintMode;
        public bool InPaintMode
        {
            get { return _inPaintMode; }
            set
            {
                if(value != _inPaintMode)
                {
                    _inPaintMode = value;
                }
            }
        }

        private Terrain GetTerrain()
        {
            // Looks up the Terrain on this object and caches it, trying again on later calls while
            // none is found.
            if (_terrain == null)
            {
                _terrain = GetComponent<Terrain>();
            }
            return _terrain;
        }

	    void Start()
	    {
            GenerateTerrain();
        }
	
	    void Update()
	    {
	    }

        public void GenerateTerrain()
        {
            // Every call draws a fresh set of random points, so earlier positions are lost.
            _propPositions = new Vector3[TreeCount];
            for (int i = 0; i < _propPositions.Length; i++)
            {
                // With int arguments, Random.Range returns a whole number from -1000 up to but not
                // including 1000.
                _propPositions[i].x = UnityEngine.Random.Range(-1000, 1000);
                _propPositions[i].z = UnityEngine.Random.Range(-1000, 1000);
                // y is filled with the terrain height sampled at the point's x and z.
                _propPositions[i].y = GetTerrain().SampleHeight(_propPositions[i]);
            }
        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            foreach (var positions in _propPositions)
            {
                Gizmos.DrawLine(positions, positions + Vector3.up * 2);
            }

            // Paint mode draws all 16384 mask cells, the excluded ones in red first and then the
            // included ones in green.
            if (InPaintMode)
            {
                Gizmos.color = Color.red;
                DrawPointsOnMap(true);

                Gizmos.color = Color.green;
                DrawPointsOnMap(false);
            }
        }

        private void DrawPointsOnMap(bool showExlude)
        {
            for (int x = 0; x < MaskResulution; x++)
            {
                for (int z = 0; z < MaskResulution; z++)
                {
                    // showExlude picks which group is drawn: true draws the excluded cells, false
                    // the included ones.
                    if (IsExcludedByMask(x, z) == showExlude)
                    {
                        var worldPos = GetWorldPositionFromMaskPosition(x, z);
                        
                        worldPos.y = GetTerrain().SampleHeight(worldPos);
                        Gizmos.DrawLine(worldPos, worldPos + Vector3.up*3);
                    }
                }
            }
        }

        private static Vector3 GetWorldPositionFromMaskPosition(int x, int z)
        {
            // Cell 0 maps to -992.1875 and cell 127 to +992.1875, from a spacing of 15.625 and an
            // offset of 15.625 * 127 / 2.
            return new Vector3(x*PointDistance - PointOffset, 0, z*PointDistance - PointOffset);
        }

        public bool IsExcludedByMask(int x, int z)
        {
            AssertPosition(x, z);
            return _skipGenerationMash[x + z * MaskResulution];
        }

        public void ExcludePoint(int x, int z)
        {
            AssertPosition(x, z);
            _skipGenerationMash[x + z * MaskResulution] = true;
        }

        public void IncludePoint(int x, int z)
        {
            AssertPosition(x, z);
            _skipGenerationMash[x + z*MaskResulution] = false;
        }

        private static void AssertPosition(int x, int z)
        {
        }

        public void ExcludePointWorld(Vector3 point)
        {
            int x, z;
            // Points that fall outside the grid are ignored.
            if (WorldToPoint(point, out x, out z))
            {
                ExcludePoint(x, z);
            }
        }

        public void IncludePointInWorld(Vector3 point)
        {
            int x, z;
            if (WorldToPoint(point, out x, out z))
            {
                IncludePoint(x, z);
            }
        }

        private static bool WorldToPoint(Vector3 point, out int x, out int z)
        {
            // Shifts world x and z so that cell 0 sits at zero, then truncates by the spacing.
            // Example: x = 0 gives 992.1875 / 15.625 = 63.5, which truncates to cell 63.
            point.x += PointOffset;
            point.z += PointOffset;

            // The int cast truncates toward zero, so x values down to about -1007.8 still map to
            // cell 0 rather than -1.
            x = (int) (point.x/PointDistance);
            z = (int) (point.z/PointDistance);

            // False when either index leaves 0..127, and callers then skip the mask write.
            return x >= 0 && x < MaskResulution && z >= 0 && z < MaskResulution;
        }

        private static float PointOffset
        {
            // Half the span between the first and last cell positions, which centres the grid on
            // the origin.
            get { return PointDistance * (MaskResulution - 1) / 2f; }
        }

        private static float PointDistance
        {
            // 2000 world units spread over 128 cells gives 15.625 units per cell.
            get { return 2000f/MaskResulution; }
        }
    }
}
