// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, LODGroup and LOD (Unity engine): plain
// components that keep their materials and settings; `material`/`materials` hand out per-renderer copies on
// first access, as Unity does. Nothing is drawn.
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] _materials = new Material[0];
        ImmutableHashSet<Material> _ownSet;
        int _ownId;
        MaterialPropertyBlock _block;
        Bounds? _bounds;

        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
        public int realtimeLightmapIndex { get; set; } = -1;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public Transform probeAnchor { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;
        public Matrix4x4 worldToLocalMatrix => transform.worldToLocalMatrix;

        protected virtual Bounds? LocalBounds => null;
        public Bounds bounds
        {
            get
            {
                if (_bounds.HasValue) return _bounds.Value;
                var local = LocalBounds;
                if (!local.HasValue) return new Bounds(transform.position, Vector3.zero);
                var m = transform.localToWorldMatrix;
                var c = local.Value.center; var e = local.Value.extents;
                var w = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    w.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return w;
            }
            set => _bounds = value;
        }
        public void ResetBounds() => _bounds = null;

        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                var m = _materials.Length > 0 ? (Material[])_materials.Clone() : new Material[1];
                m[0] = value;
                _materials = m;
            }
        }

        // The material copies this renderer made or was given; a clone of the renderer starts with none.
        ImmutableHashSet<Material> _own
        {
            get => _ownId == GetInstanceID() ? _ownSet : ImmutableHashSet.Create<Material>(ReferenceEqualityComparer.Instance);
            set { _ownSet = value; _ownId = GetInstanceID(); }
        }

        Material Own(Material m)
        {
            if (m == null || _own.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            _own = _own.Add(copy);
            return copy;
        }

        public Material[] materials
        {
            get { _materials = _materials.Select(Own).ToArray(); return (Material[])_materials.Clone(); }
            set
            {
                _materials = value == null ? new Material[0] : (Material[])value.Clone();
                _own = _own.Union(_materials.Where(m => m != null));
            }
        }
        public Material material
        {
            get
            {
                if (_materials.Length == 0) return null;
                var m = (Material[])_materials.Clone(); m[0] = Own(m[0]); _materials = m;
                return m[0];
            }
            set
            {
                sharedMaterial = value;
                if (value != null) _own = _own.Add(value);
            }
        }

        public bool HasPropertyBlock() => _block != null && !_block.isEmpty;
        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (_block != null) properties.CopyFrom(_block); else properties.Clear();
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block = properties?.Copy();
    }

    public class MeshRenderer : Renderer
    {
        protected override Bounds? LocalBounds => GetComponent<MeshFilter>()?.sharedMesh?.bounds;
        public Mesh additionalVertexStreams { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Bounds? _localBounds;
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
        public Bounds localBounds { get => _localBounds ?? (sharedMesh != null ? sharedMesh.bounds : default); set => _localBounds = value; }
        protected override Bounds? LocalBounds => localBounds;

        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh == null) return;
            mesh.Clear();
            mesh.vertices = sharedMesh.vertices;
            mesh.triangles = sharedMesh.triangles;
            mesh.normals = sharedMesh.normals;
            mesh.uv = sharedMesh.uv;
        }
    }

    public enum LODFadeMode { None, CrossFade, SpeedTree }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }
    }

    public class LODGroup : Component
    {
        LOD[] _lods = new LOD[0];

        public static float crossFadeAnimationDuration { get; set; } = 0.5f;
        public bool enabled { get; set; } = true;
        public LODFadeMode fadeMode { get; set; }
        public bool animateCrossFading { get; set; }
        public float size { get; set; } = 1f;
        public Vector3 localReferencePoint { get; set; }
        public int lodCount => _lods.Length;
        public int forcedLOD { get; private set; } = -1;

        public LOD[] GetLODs() => (LOD[])_lods.Clone();
        public void SetLODs(LOD[] lods) => _lods = lods == null ? new LOD[0] : (LOD[])lods.Clone();
        public void ForceLOD(int index) => forcedLOD = index;
        public void RecalculateBounds() { }
    }
}
