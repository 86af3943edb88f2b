// Stand-in for UnityEngine.Terrain and TerrainData (Unity engine): a terrain keeps its settings and data; the
// data's heights are sampled for real (SampleHeight). Nothing is drawn.

namespace UnityEngine
{
    public sealed class TerrainData : Object
    {
        float[,] _heights = new float[33, 33];
        int _heightsOwner;

        public int heightmapResolution
        {
            get => _heights.GetLength(0);
            // Takes any value from 1 up; Unity rounds to 2^n+1 and clamps to 33–4097.
            set { int r = Mathf.Max(1, value); _heights = new float[r, r]; _heightsOwner = GetInstanceID(); }
        }
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        public float GetHeight(int x, int y)
        {
            int r = heightmapResolution - 1;
            return _heights[Mathf.Clamp(y, 0, r), Mathf.Clamp(x, 0, r)] * size.y;
        }
        public float GetInterpolatedHeight(float x, float y)
        {
            int r = heightmapResolution - 1;
            float fx = Mathf.Clamp01(x) * r, fy = Mathf.Clamp01(y) * r;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            float a = Mathf.Lerp(GetHeight(x0, y0), GetHeight(x0 + 1, y0), tx);
            float b = Mathf.Lerp(GetHeight(x0, y0 + 1), GetHeight(x0 + 1, y0 + 1), tx);
            return Mathf.Lerp(a, b, ty);
        }
    }

    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public Material materialTemplate { get; set; }

        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null) return 0f;
            var local = worldPosition - transform.position;
            var s = terrainData.size;
            return terrainData.GetInterpolatedHeight(s.x == 0 ? 0 : local.x / s.x, s.z == 0 ? 0 : local.z / s.z);
        }
    }
}
