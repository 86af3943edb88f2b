// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): a mesh keeps its vertex data and bounds
// (RecalculateBounds computes them for real); a MeshFilter holds a mesh. Nothing is uploaded.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        int[][] _subMeshes = { new int[0] };

        public Mesh() { }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get => Copy(_vertices); set => _vertices = Copy(value); }
        public int[] triangles
        {
            get => _subMeshes.SelectMany(s => s).ToArray();
            set { _subMeshes = new[] { Copy(value) }; RecalculateBounds(); }
        }
        public int subMeshCount
        {
            get => _subMeshes.Length;
            set { var s = new int[Math.Max(0, value)][]; for (int i = 0; i < s.Length; i++) s[i] = i < _subMeshes.Length ? _subMeshes[i] : new int[0]; _subMeshes = s; }
        }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// The upload and the flag are ignored here; in Unity a true markNoLongerReadable makes the
        /// mesh data unreadable from script.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;
        bool _instanced;

        public Mesh sharedMesh { get => _mesh; set { _mesh = value; _instanced = false; } }
    }
}
