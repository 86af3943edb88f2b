// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and LODGroup (Unity engine): plain
// components that keep their materials and settings; `material`/`materials` hand out per-renderer copies on
// first access, as Unity does. Nothing is drawn.
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] _materials = new Material[0];
        ImmutableHashSet<Material> _ownSet;
        int _ownId;

        public bool enabled { get; set; } = true;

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
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LODGroup : Component
    {
        public static float crossFadeAnimationDuration { get; set; } = 0.5f;
    }
}
