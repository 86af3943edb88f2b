// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers, and the layer names (Unity's
// built-in ones plus the project's "PlayerInteract" = 8, as src's layer constants say; a host may add more).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] _names = new string[32];

        static LayerMask()
        {
            _names[0] = "Default"; _names[1] = "TransparentFX"; _names[2] = "Ignore Raycast";
            _names[4] = "Water"; _names[5] = "UI"; _names[8] = "PlayerInteract";
        }

        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? _names[layer] ?? "" : "";
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }

        // For a host that knows the project's layer names (Unity reads them from the project settings).
        public static void SetLayerName(int layer, string layerName) => _names[layer] = layerName;
    }
}
