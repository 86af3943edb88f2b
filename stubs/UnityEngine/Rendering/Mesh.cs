// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine): a mesh keeps its vertex data and bounds
// (RecalculateBounds/Normals compute them for real); a MeshFilter holds a mesh. Nothing is uploaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Vector4[] _tangents = new Vector4[0];
        Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
        Color[] _colors = new Color[0];
        int[][] _subMeshes = { new int[0] };

        public Mesh() { }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get => Copy(_vertices); set => _vertices = Copy(value); }
        public Vector3[] normals { get => Copy(_normals); set => _normals = Copy(value); }
        public Vector4[] tangents { get => Copy(_tangents); set => _tangents = Copy(value); }
        public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
        public Vector2[] uv2 { get => Copy(_uv2); set => _uv2 = Copy(value); }
        public Color[] colors { get => Copy(_colors); set => _colors = Copy(value); }
        public int vertexCount => _vertices.Length;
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
        public int[] GetTriangles(int submesh) => Copy(_subMeshes[submesh]);
        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh >= _subMeshes.Length) subMeshCount = submesh + 1;
            var s = (int[][])_subMeshes.Clone(); s[submesh] = Copy(triangles); _subMeshes = s;
        }
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
        public Bounds bounds { get; set; }
        public bool isReadable => true;

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _tangents = new Vector4[0];
            _uv = new Vector2[0]; _uv2 = new Vector2[0]; _colors = new Color[0];
            _subMeshes = new[] { new int[0] };
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            foreach (var tris in _subMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    var face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                    n[a] += face; n[b] += face; n[c] += face;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        public void RecalculateTangents() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;
        bool _instanced;

        public Mesh sharedMesh { get => _mesh; set { _mesh = value; _instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (_mesh != null && !_instanced)
                {
                    var name = _mesh.name;
                    _mesh = Instantiate(_mesh);
                    _mesh.name = name + " Instance";
                    _instanced = true;
                }
                return _mesh;
            }
            set { _mesh = value; _instanced = true; }
        }
    }
}
